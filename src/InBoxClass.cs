/*
 * Plain holder for three string values, Att, Serial and Subject, each a get/set over its own field
 * with no checks; a value that is never set is null.
 */
using System;

namespace QuadeRio
{
    public class InBoxClass
    {
        public InBoxClass()
        {
        }

        String _Att;
        public String Att
        {
            get { return _Att; }
            set { _Att = value; }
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
 
    }
}
