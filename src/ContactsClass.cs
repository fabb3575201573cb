/*
 * Carries the text of one contact's name, company, e-mail, web page, addresses and phone and fax
 * numbers, each in a plain get/set property over its own field. Nothing is checked or converted,
 * so empty text, null or any format is stored and returned exactly as given.
 */
using System;

namespace QuadeRio
{
    /// <summary>
    /// Data holder for one contact row of the grid. All fields are null until set.
    /// </summary>
    public class ContactsClass
    {
        /// <summary>
        /// Leaves every field unset; values are filled in through the properties one at a time.
        /// </summary>
        public ContactsClass()
        {
        }

        String _SNo;
        public String SNo
        {
            get { return _SNo; }
            set { _SNo = value; }
        }
        String _FullName;
        public String FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }
        String _Company;
        public String Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        String _Email;
        public String Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        String _JobTitle;
        public String JobTitle
        {
            get { return _JobTitle; }
            set { _JobTitle = value; }
        }
        String _WebPageAddress;
        public String WebPageAddress
        {
            get { return _WebPageAddress; }
            set { _WebPageAddress = value; }
        }
        /// <summary>
        /// Business and home addresses are each one string, so street, city and postcode are not
        /// kept apart.
        /// </summary>
        String _BusinessAddress;
        public String BusinessAddress
        {
            get { return _BusinessAddress; }
            set { _BusinessAddress = value; }
        }
        /// <summary>
        /// Phone and fax numbers are free text; no digits or layout are enforced.
        /// </summary>
        String _BusinessPhoneNo;
        public String BusinessPhoneNo
        {
            get { return _BusinessPhoneNo; }
            set { _BusinessPhoneNo = value; }
        }
        String _HomePhoneNo;
        public String HomePhoneNo
        {
            get { return _HomePhoneNo; }
            set { _HomePhoneNo = value; }
        }
        String _BusinessFaxNo;
        public String BusinessFaxNo
        {
            get { return _BusinessFaxNo; }
            set { _BusinessFaxNo = value; }
        }
        String _MobilePhoneNo;
        public String MobilePhoneNo
        {
            get { return _MobilePhoneNo; }
            set { _MobilePhoneNo = value; }
        }
        String _HomeAddress;
        public String HomeAddress
        {
            get { return _HomeAddress; }
            set { _HomeAddress = value; }
        }
    }
}
