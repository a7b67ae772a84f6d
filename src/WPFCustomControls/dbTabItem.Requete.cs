using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SearchCriterionAdvancedGroup = Iamlcs.SqlQueryGeneration.SearchCriterionAdvancedGroup;

namespace WPFCustomControls
{
    public partial class dbTabItem
    {
        public ListView dbListView;

        private void InitRequete(string header) { throw new NotImplementedException(); }

        public void executeSearch(string plainText, Dictionary<int, bool> searchedZones, List<SearchCriterionAdvancedGroup> criteriaGroups, string rawQuery, string queryFilter)
        {
            throw new NotImplementedException();
        }

        private void RefreshRequete() { throw new NotImplementedException(); }
        private void SaveRequete(bool saveAs) { throw new NotImplementedException(); }
        private void OpenRequete(string fileName) { throw new NotImplementedException(); }
        private Dictionary<string, MessageBoxResult> CheckOnCloseRequete() { throw new NotImplementedException(); }
        public void changercrearepr_Click(object sender, RoutedEventArgs e) { throw new NotImplementedException(); }
    }
}
