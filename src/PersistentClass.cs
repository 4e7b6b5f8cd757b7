using System.Runtime.Serialization;

namespace TeklaApiDLL
{
    /// <summary>
    /// Base of the data that is kept in a file between sessions. The constructor loads the file, so
    /// the data is ready as soon as the object exists. A copy can be put aside in a temporary file
    /// next to it and taken back, so a dialog can drop its edits on Cancel.
    /// </summary>
    [DataContract]
    internal abstract class PersistentClass
    {
        private readonly string fileName;

        /// <summary>
        /// Set by the derived class when its data differs from the file.
        /// </summary>
        protected bool Changed { get; set; }

        protected PersistentClass(string fileName)
        {
            this.fileName = fileName;
            LoadData(fileName);
            Changed = false;
        }

        public abstract void Clear();
        protected abstract void CopyItemsFrom(PersistentClass other);
        protected abstract void SaveData(string fileName);
        protected abstract void LoadData(string fileName);

        /// <summary>
        /// Writes the data to its file, whether or not it was marked as changed, since the items
        /// can be edited in place.
        /// </summary>
        public void SaveData()
        {
            SaveData(fileName);
            Changed = false;
        }

        public void SaveToTemp()
        {
            SaveData(TempFileName);
        }

        public void LoadFromTemp()
        {
            LoadData(TempFileName);
        }

        private string TempFileName => fileName + ".tmp";
    }
}
