using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Iamlcs;

namespace WPFCustomControls
{
    public partial class dbTabItem
    {
        public DbRecord Record;
        public string Cote;
        public Expander dbExpanderPreview;

        private void InitFiche(string header, DataSet existingDS, int position) { throw new NotImplementedException(); }
        public void ShowField(string dbFieldID) { throw new NotImplementedException(); }
        public void MoveToFicheNextGen(int position) { throw new NotImplementedException(); }
        public void SendToBase() { throw new NotImplementedException(); }
        private void RefreshFiche() { throw new NotImplementedException(); }
        private void SaveFiche(bool saveAs) { throw new NotImplementedException(); }
        private void OpenFiche(string fileName) { throw new NotImplementedException(); }
        private Dictionary<string, MessageBoxResult> CheckOnCloseFiche() { throw new NotImplementedException(); }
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
