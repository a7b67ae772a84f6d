using System;
using System.Windows.Controls;

namespace WPFCustomControls
{
    public class gridIsadg : Grid
    {
        public TreeView ElmtsTV = new TreeView();

        public gridIsadg(string startChildID, string startChildCote)
        {
            throw new NotImplementedException();
        }
    }
}
