using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace Iamlcs
{
    public static class IsadgDB
    {
        public static DataTable GetFonds()
        {
            SQL sql = new SQL("AlphaII");
            sql.CommandText = "select sdDptID as id, sdDptCote as cote from sdDpt where sdDptIDIsadgParent=0 and sdDptIsadgLevel='Fonds' order by sdDptCote";
            return sql.GetDataTable();
        }
    }

    /// <summary>
    /// Un élément de l'arbre ISAD(G) : une fiche sdDpt, dont les enfants sont les fiches qui la désignent
    /// par sdDptIDIsadgParent. Les enfants se chargent de la base une fois, à la première ouverture.
    /// </summary>
    public class IsadgDBElement : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isExpanded;
        private bool isSelected;

        public string ID { get; set; }
        public string Titre { get; set; }
        public string Cote { get; set; }
        public bool ChildrenAreLoaded;
        public IsadgDBCollection IsadgDBChildren { get; } = new IsadgDBCollection();

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                if (value && !ChildrenAreLoaded)
                {
                    LoadChildren();
                }
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Les fiches sdDpt qui répondent à la condition, par cote. Celles qui ont des enfants reçoivent un
        /// enfant d'attente (sans ID) pour que l'arbre les montre ouvrables ; il part au chargement des vrais.
        /// </summary>
        public static ObservableCollection<IsadgDBElement> Load(string condition)
        {
            SQL sql = new SQL("AlphaII");
            sql.CommandText = "select sdDptID, sdDptTitre, sdDptCote, (select count(*) from sdDpt e where e.sdDptIDIsadgParent=sdDpt.sdDptID) as nbEnfants from sdDpt where "
                + condition + " order by sdDptCote";
            ObservableCollection<IsadgDBElement> elements = new ObservableCollection<IsadgDBElement>();
            foreach (DataRow row in sql.GetDataTable().Rows)
            {
                IsadgDBElement element = new IsadgDBElement { ID = row["sdDptID"].ToString(), Titre = row["sdDptTitre"].ToString(), Cote = row["sdDptCote"].ToString() };
                if (Convert.ToInt32(row["nbEnfants"]) > 0)
                {
                    element.IsadgDBChildren.Add(new IsadgDBElement { Titre = "Chargement...", ChildrenAreLoaded = true });
                }
                elements.Add(element);
            }
            return elements;
        }

        private void LoadChildren()
        {
            IsadgDBChildren.Clear();
            foreach (IsadgDBElement child in Load("sdDptIDIsadgParent=" + ID))
            {
                IsadgDBChildren.Add(child);
            }
            ChildrenAreLoaded = true;
        }

        /// <summary>
        /// Écrit l'élément (sa cote et son titre en titre du niveau donné : 0 le fonds) puis ses descendants,
        /// en chargeant ceux qui ne le sont pas encore.
        /// </summary>
        public void ExportToRtf(StringBuilder rtf, int level)
        {
            if (!ChildrenAreLoaded)
            {
                LoadChildren();
            }
            rtf.Append(Rtf.Heading(level, (Cote + " " + Titre).Trim()));
            foreach (IsadgDBElement child in IsadgDBChildren)
            {
                child.ExportToRtf(rtf, level + 1);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class IsadgDBCollection : ObservableCollection<IsadgDBElement>
    {
        /// <summary>Vide la liste sur le fil de l'interface, auquel l'arbre qui l'affiche appartient.</summary>
        public void ClearOnUI()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(Clear));
        }
    }

    public static class Rtf
    {
        /// <summary>Tailles (demi-points) des titres par niveau ; au-delà du dernier, la dernière.</summary>
        private static readonly int[] HeadingSizes = { 36, 30, 26, 24, 22, 20 };

        public class intro
        {
            /// <summary>L'en-tête d'un document RTF, à écrire après "{" : "{" + rtf + corps + "}" est un document.</summary>
            public string rtf;

            public intro(string title, string author)
            {
                StringBuilder styles = new StringBuilder("{\\stylesheet{\\s0 Normal;}");
                for (int level = 0; level < HeadingSizes.Length; level++)
                {
                    styles.Append("{\\s" + (level + 1) + "\\outlinelevel" + level + "\\b\\fs" + HeadingSizes[level] + " heading " + (level + 1) + ";}");
                }
                rtf = "\\rtf1\\ansi\\ansicpg1252\\deff0\\uc1{\\fonttbl{\\f0\\fswiss Arial;}}" + styles + "}"
                    + "{\\info{\\title " + Escape(title) + "}{\\author " + Escape(author) + "}}\\viewkind4\\pard\\plain\\f0\\fs20 ";
            }
        }

        /// <summary>Un paragraphe de titre du niveau donné (0 : titre 1), texte échappé.</summary>
        public static string Heading(int level, string text)
        {
            int style = Math.Min(level, HeadingSizes.Length - 1);
            return "\\pard\\plain\\s" + (style + 1) + "\\outlinelevel" + style + "\\sb240\\sa120\\li" + (level * 360) + "\\f0\\b\\fs" + HeadingSizes[style]
                + " " + Escape(text) + "\\par\r\n";
        }

        /// <summary>Échappe \ { } et écrit les caractères non ASCII en \u (entier signé sur 16 bits) suivi de "?" pour les lecteurs sans Unicode.</summary>
        public static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    escaped.Append("\\u").Append((short)c).Append('?');
                }
                else if (c == '\n')
                {
                    escaped.Append("\\line ");
                }
                else if (c != '\r')
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
