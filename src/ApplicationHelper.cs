using System;

namespace QuadeRio
{
    /// <summary>
    /// Messages shared by the forms.
    /// </summary>
    public static class ApplicationHelper
    {
        public static string strOfficeNotFoundErrorMgs = "Microsoft Word was not found on this computer. Please install Microsoft Office and try again.";
    }
}
