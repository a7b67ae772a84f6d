using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Iamlcs;

namespace WPFCustomControls
{
    /// <summary>
    /// L'arbre ISAD(G) : les fonds à la racine, ouvert jusqu'à l'élément de départ (par son ID, sinon sa cote),
    /// qui est sélectionné.
    /// </summary>
    public class gridIsadg : Grid
    {
        public TreeView ElmtsTV = new TreeView();

        /// <summary>
        /// Builds the item template and the two-way container style before any items are set, loads
        /// the fonds as root level, then walks the start element's ancestor path, expanding each
        /// level, and selects the last element found.
        /// </summary>
        public gridIsadg(string startChildID, string startChildCote)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory cote = new FrameworkElementFactory(typeof(TextBlock));
            cote.SetBinding(TextBlock.TextProperty, new Binding("Cote"));
            cote.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            cote.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 6, 0));
            panel.AppendChild(cote);
            FrameworkElementFactory titre = new FrameworkElementFactory(typeof(TextBlock));
            titre.SetBinding(TextBlock.TextProperty, new Binding("Titre"));
            panel.AppendChild(titre);
            ElmtsTV.ItemTemplate = new HierarchicalDataTemplate(typeof(IsadgDBElement)) { ItemsSource = new Binding("IsadgDBChildren"), VisualTree = panel };

            Style container = new Style(typeof(TreeViewItem));
            // TwoWay lets the walk below open and select nodes by setting flags on the data
            // elements, and user clicks flow back into them.
            container.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            container.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            ElmtsTV.ItemContainerStyle = container;
            Children.Add(ElmtsTV);

            List<string> fondsIDs = IsadgDB.GetFonds().Rows.Cast<DataRow>().Select(row => row["id"].ToString()).ToList();
            // With no fonds the tree stays empty; this also avoids building an "in ()" clause.
            if (fondsIDs.Count == 0)
            {
                return;
            }
            IEnumerable<IsadgDBElement> level = IsadgDBElement.Load("sdDptID in (" + string.Join(",", fondsIDs) + ")");
            ElmtsTV.ItemsSource = level;

            IsadgDBElement element = null;
            // The first ID is matched among the fonds, each next one among the children of the
            // previous element, which is expanded first.
            foreach (string id in AncestorsAndSelf(startChildID, startChildCote))
            {
                if (element != null)
                {
                    element.IsExpanded = true;
                    level = element.IsadgDBChildren;
                }
                element = level.FirstOrDefault(e => e.ID == id);
                if (element == null)
                {
                    // An ID missing at its level ends the walk with nothing selected; levels
                    // already expanded stay open.
                    return;
                }
            }
            if (element != null)
            {
                element.IsSelected = true;
            }
        }

        /// <summary>Les ID de l'élément de départ et de ses parents (sdDptIDIsadgParent), du fonds à l'élément.</summary>
        private static List<string> AncestorsAndSelf(string startChildID, string startChildCote)
        {
            List<string> ids = new List<string>();
            SQL sql = new SQL("AlphaII");
            string id = startChildID;
            // The cote is looked up only when no ID is given; the first matching row wins, and no
            // match yields an empty path.
            if (string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(startChildCote))
            {
                sql.CommandText = "select sdDptID from sdDpt where sdDptCote='" + startChildCote.Replace("'", "''") + "'";
                DataTable found = sql.GetDataTable();
                id = found.Rows.Count > 0 ? found.Rows[0]["sdDptID"].ToString() : null;
            }
            // Stops on an empty or null parent, on "0", or on an ID already collected, so a loop
            // in the parent links ends instead of repeating.
            while (!string.IsNullOrEmpty(id) && id != "0" && !ids.Contains(id))
            {
                // Inserting at the front leaves the list root-first: start 12 with parent 5 whose
                // parent is 0 gives [5, 12].
                ids.Insert(0, id);
                sql.Parameters["@id"] = id;
                sql.CommandText = "select sdDptIDIsadgParent from sdDpt where sdDptID=@id";
                DataTable parent = sql.GetDataTable();
                id = parent.Rows.Count > 0 ? parent.Rows[0]["sdDptIDIsadgParent"].ToString() : null;
            }
            return ids;
        }
    }
}
