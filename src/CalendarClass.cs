using System;

namespace QuadeRio
{
    /// <summary>
    /// Data holder for one calendar or task row of the grid. All fields are null until set.
    /// </summary>
    public class CalendarClass
    {
        public CalendarClass()
        {
        }

        String _Serial;
        public String Serial
        {
            get { return _Serial; }
            set { _Serial = value; }
        }
        String _Subject;
        public String Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        String _StartingDate;
        public String StartingDate
        {
            get { return _StartingDate; }
            set { _StartingDate = value; }
        }
        String _EndingDate;
        public String EndingDate
        {
            get { return _EndingDate; }
            set { _EndingDate = value; }
        }
        String _SenderName;
        public String SenderName
        {
            get { return _SenderName; }
            set { _SenderName = value; }
        }
    }
}
