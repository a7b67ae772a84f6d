using System;
using System.Collections.Generic;

namespace Iamlcs
{
    public class SqlQueryGeneration
    {
        public static List<KeyValuePair<string, string>> operatorsList()
        {
            throw new NotImplementedException();
        }

        [Serializable]
        public class SearchCriterionAdvancedGroup : List<SearchCriterionAdvanced>
        {
            public int Row;
            public string PrecedingOperator = "";
            public bool WithNum;
            public string FondsCote;
            public string FondsId;
        }

        [Serializable]
        public class SearchCriterionAdvanced
        {
            public string SearchedZoneID;
            public string SearchedZoneDbType;
            public string SearchedZoneName;
            public string SearchedZoneName2;
            public string SearchedZoneReferenceTable;
            public string SearchedZoneSubTable;
            public string SearchedZoneCrossTable;
            public string SearchedZoneCrossTableForSubsetTable;
            public string SearchedZoneCrossZone;
            public string SearchedZoneCrossID;
            public string SearchedText;
            public bool EndingGenericCharacter;
            public string PrecedingOperator = "";
        }
    }
}
