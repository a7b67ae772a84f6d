using System;
using System.Windows;

namespace WPFCustomControls
{
    public partial class dbTabItem
    {
        public void executeDuplicate(string newID, string newCote, string isadgParentID) { throw new NotImplementedException(); }
        public void dupliquer_Click(object sender, RoutedEventArgs e) { throw new NotImplementedException(); }
    }
}
