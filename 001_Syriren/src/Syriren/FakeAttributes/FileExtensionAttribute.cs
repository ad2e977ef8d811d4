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
