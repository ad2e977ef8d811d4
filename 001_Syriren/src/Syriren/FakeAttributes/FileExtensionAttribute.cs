/*
 * Stands in for the editor's attribute that names the file types offered for a file-name property; it keeps nothing.
 */
using System;

namespace Syriren.FakeAttributes
{
    class FileExtensionAttribute : Attribute
    {
        public FileExtensionAttribute(string filter)
        {
        }
    }
}
