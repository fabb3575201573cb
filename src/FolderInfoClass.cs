using System;

namespace QuadeRio
{
    /// <summary>
    /// Data holder for one folder added to the tree: its name and its parent's full path.
    /// </summary>
    public class FolderInfoClass
    {
        public FolderInfoClass()
        {
        }

        String _FolderName;
        public String FolderName
        {
            get { return _FolderName; }
            set { _FolderName = value; }
        }
        String _Parent;
        public String Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }
    }
}
