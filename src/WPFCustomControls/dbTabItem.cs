/*
 * Gives each tab one of two roles, a results list or a record form, picked once by dbTabItemType.
 * The constructor stores every setting in public fields and then runs either InitRequete or
 * InitFiche. Refresh, doSave and CheckOnClose read Type on each call and dispatch to the matching
 * half. openBF always takes the list path. The header pairs the title with an icon that stays
 * hidden until a file is linked, and a saved file is reported to the hosting window's recents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFCustomControls
{
    /// <summary>
    /// Chosen at construction and copied into Type.
    /// </summary>
    public enum dbTabItemType { Fiche, Requete }

    /// <summary>
    /// Un onglet de formEncodage2 : une liste de résultats (Requete, dbTabItem.Requete.cs) ou une fiche (Fiche, dbTabItem.Fiche.cs).
    /// </summary>
    public partial class dbTabItem : TabItem
    {
        /// <summary>
        /// Read on every dispatch call, so it has to match the Init method that ran in the
        /// constructor.
        /// </summary>
        public dbTabItemType Type;
        public int Login;
        public string PreviewUrl;
        public string FolderArchives;
        public Dictionary<string, bool> FieldsToDuplicate;
        public string dbRecordID;
        public string DbID;
        public string OngletsMasques;
        public dbListsCorrectionsTool Dblct;
        public bool IsNewRecord;
        public DataSet NonEditableTables;
        public ListView SourceLv;
        /// <summary>
        /// Path of the linked file; null means none is linked, so the next save asks for a name.
        /// </summary>
        public string fileSource;
        /// <summary>
        /// Created with the field so that SetHeader, and later save and open, all change the same
        /// icon.
        /// </summary>
        public Image imgFileName = new Image();
        public string IsadgParentID = "";

        public dbTabItem(dbTabItemType type, int login, string previewUrl, string folderArchives, string fileName, string header,
            Dictionary<string, bool> fieldsToDuplicate, string dbRecordID, DataSet existingDS, string dbID, ListView sourceLv,
            string ongletsMasques, dbListsCorrectionsTool dblct, int position, bool isNewRecord, DataSet nonEditableTables)
        {
            Type = type;
            Login = login;
            PreviewUrl = previewUrl;
            FolderArchives = folderArchives;
            fileSource = fileName;
            FieldsToDuplicate = fieldsToDuplicate;
            // The parameter has the same name as the field, so the field is reached through this.
            this.dbRecordID = dbRecordID;
            DbID = dbID;
            SourceLv = sourceLv;
            OngletsMasques = ongletsMasques;
            Dblct = dblct;
            IsNewRecord = isNewRecord;
            NonEditableTables = nonEditableTables;
            // The fields are assigned first because the Init methods and their handlers read them,
            // for example DbID and PreviewUrl.
            if (type == dbTabItemType.Requete)
            {
                InitRequete(header);
            }
            else
            {
                InitFiche(header, existingDS, position);
            }
        }

        public void Refresh()
        {
            if (Type == dbTabItemType.Requete) RefreshRequete(); else RefreshFiche();
        }

        public void doSave(bool saveAs)
        {
            if (Type == dbTabItemType.Requete) SaveRequete(saveAs); else SaveFiche(saveAs);
        }

        public void openBF(string fileName)
        {
            // Takes the list path whatever Type is.
            OpenRequete(fileName);
        }

        /// <summary>Oui/Non/Annuler de l'onglet à la fermeture ; Annuler garde la fenêtre ouverte.</summary>
        public Dictionary<string, MessageBoxResult> CheckOnClose()
        {
            return Type == dbTabItemType.Requete ? CheckOnCloseRequete() : CheckOnCloseFiche();
        }

        /// <summary>L'en-tête de l'onglet : son texte suivi de l'icône qui montre qu'un fichier y est lié.</summary>
        private void SetHeader(UIElement text)
        {
            // TryFindResource returns null for a missing key, so the icon just stays blank.
            imgFileName.Source = (ImageSource)Application.Current.TryFindResource("docImage");
            imgFileName.Width = 16;
            imgFileName.Height = 16;
            imgFileName.Margin = new Thickness(4, 0, 0, 0);
            // Hidden until a save or an open links a file.
            imgFileName.Visibility = Visibility.Collapsed;
            StackPanel headerPanel = new StackPanel();
            headerPanel.Orientation = Orientation.Horizontal;
            headerPanel.Children.Add(text);
            headerPanel.Children.Add(imgFileName);
            Header = headerPanel;
        }

        /// <summary>Le fichier enregistré rejoint les documents récents de la fenêtre.</summary>
        private void AddToRecents()
        {
            (Window.GetWindow(this) as torriVan.formEncodage2)?.ActualiserRecents(fileSource);
        }
    }
}
