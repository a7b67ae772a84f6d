using System;
using System.Collections.Generic;
using System.Data;

namespace Iamlcs
{
    public static class DbStructure
    {
        public static DataTable GetDatabasesInfo()
        {
            throw new NotImplementedException();
        }

        public static Dictionary<string, DBInfo> GetTablesInfo()
        {
            throw new NotImplementedException();
        }
    }

    public class DBInfo
    {
        public string UsedFor = "";
    }
}
