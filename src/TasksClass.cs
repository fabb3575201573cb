using System;

namespace QuadeRio
{
    /// <summary>
    /// Data holder for one task row of the grid. All fields are null until set.
    /// </summary>
    public class TasksClass
    {
        public TasksClass()
        {
        }

        String _Serial;
        public String Serial
        {
            get { return _Serial; }
            set { _Serial = value; }
        }
        String _SenderName;
        public String SenderName
        {
            get { return _SenderName; }
            set { _SenderName = value; }
        }
        String _Subject;
        public String Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
    }
}
