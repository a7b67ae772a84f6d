using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Iamlcs
{
    public class IsadgElement
    {
        public string Title;
        public ObservableCollection<IsadgElement> Children = new ObservableCollection<IsadgElement>();
        public string DisplayMode = "Display";
        public DirectoryInfo LinkedDirectory;

        public IsadgElement(string folder)
        {
            throw new NotImplementedException();
        }

        public void Rename(string newName) { throw new NotImplementedException(); }
        public bool Delete() { throw new NotImplementedException(); }
        public void RaisePropertyChanged(string propertyName) { throw new NotImplementedException(); }
        public void CreateXlsxFile(byte[] template) { throw new NotImplementedException(); }
        public void ReevaluateIsComplete() { throw new NotImplementedException(); }
        public void AssociateCote(string cote) { throw new NotImplementedException(); }
        public void RemoveAssociatedCote() { throw new NotImplementedException(); }
        public List<KeyValuePair<string, string>> VerifyAssociatedCotesForRootElement() { throw new NotImplementedException(); }
        public void DeleteMissingFolders(List<string> folders) { throw new NotImplementedException(); }
    }
}
