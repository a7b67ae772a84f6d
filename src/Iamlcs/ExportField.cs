using System;
using System.Data;
using System.Text;

namespace Iamlcs
{
    public enum FormatNotice { Json }

    public class ExportField
    {
        public FormatNotice format;
        public string SpecialUse;
        public DbRecord dbRecord;
        public StringBuilder TxtContent = new StringBuilder();

        public string GetContent(string fieldName, string singleField, string toXml)
        {
            throw new NotImplementedException();
        }
    }

    public static class FusionTools
    {
        public static DataTable GetAnomaliesBeforeFusion(string cotes, bool onlyExported)
        {
            throw new NotImplementedException();
        }
    }
}
