// Stand-in for Office's shared object model (Microsoft.Office.Core): Office does not run here.
namespace Microsoft.Office.Core
{
    /// <summary>One of a workbook's built-in document properties.</summary>
    public class DocumentProperty
    {
        public DocumentProperty(string value) { Value = value; }

        public string Value { get; }
    }
}
