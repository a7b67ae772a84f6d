using System;
using System.Collections.ObjectModel;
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

    public class IsadgDBElement
    {
        public string ID;
        public string Titre;
        public string Cote;
        public bool IsExpanded;
        public bool ChildrenAreLoaded;
        public IsadgDBCollection IsadgDBChildren = new IsadgDBCollection();

        public void ExportToRtf(StringBuilder rtf, int level)
        {
            throw new NotImplementedException();
        }
    }

    public class IsadgDBCollection : ObservableCollection<IsadgDBElement>
    {
        public void ClearOnUI()
        {
            throw new NotImplementedException();
        }
    }

    public static class Rtf
    {
        public class intro
        {
            public string rtf;

            public intro(string title, string author)
            {
                throw new NotImplementedException();
            }
        }
    }
}
