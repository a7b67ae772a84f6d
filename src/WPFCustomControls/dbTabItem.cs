using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using SearchCriterionAdvancedGroup = Iamlcs.SqlQueryGeneration.SearchCriterionAdvancedGroup;

namespace WPFCustomControls
{
    public enum dbTabItemType { Fiche, Requete }

    public class dbTabItem : TabItem
    {
        public dbTabItemType Type;
        public ListView dbListView;
        public ListView SourceLv;
        public Image imgFileName = new Image();
        public Expander dbExpanderPreview;
        public string fileSource;
        public string Cote;
        public string dbRecordID;
        public string IsadgParentID = "";

        public dbTabItem(dbTabItemType type, int login, string previewUrl, string folderArchives, string fileName, string header,
            Dictionary<string, bool> fieldsToDuplicate, string dbRecordID, DataSet existingDS, string dbID, ListView sourceLv,
            string ongletsMasques, dbListsCorrectionsTool dblct, int position, bool isNewRecord, DataSet nonEditableTables)
        {
            throw new NotImplementedException();
        }

        public void executeSearch(string plainText, Dictionary<int, bool> searchedZones, List<SearchCriterionAdvancedGroup> criteriaGroups, string rawQuery, string queryFilter)
        {
            throw new NotImplementedException();
        }

        public void Refresh() { throw new NotImplementedException(); }
        public void doSave(bool saveAs) { throw new NotImplementedException(); }
        public void openBF(string fileName) { throw new NotImplementedException(); }
        public Dictionary<string, MessageBoxResult> CheckOnClose() { throw new NotImplementedException(); }
        public void changercrearepr_Click(object sender, RoutedEventArgs e) { throw new NotImplementedException(); }
        public void ShowField(string dbFieldID) { throw new NotImplementedException(); }
        public void MoveToFicheNextGen(int position) { throw new NotImplementedException(); }
        public void SendToBase() { throw new NotImplementedException(); }
        public void executeDuplicate(string newID, string newCote, string isadgParentID) { throw new NotImplementedException(); }
        public void dupliquer_Click(object sender, RoutedEventArgs e) { throw new NotImplementedException(); }
    }

    public class dbDockPanelWithListView : DockPanel
    {
        public string CrossTableName = "";
        public string CrossTableRang = "";

        public void AddNewEntry(DataRow source) { throw new NotImplementedException(); }
        public void VerticalMove(int direction) { throw new NotImplementedException(); }
        public void HorizontalMove(int direction) { throw new NotImplementedException(); }
    }
}
