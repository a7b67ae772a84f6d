using System;
using System.Data;

namespace Iamlcs
{
    [Serializable]
    public class DbRecord
    {
        public DataSet ds = new DataSet();
        public string RecordID;

        public DbRecord(string id, string cote, string dbID, int login, DataSet nonEditableTables, DataRow[] fields, bool isNewRecord)
        {
            throw new NotImplementedException();
        }
    }
}
