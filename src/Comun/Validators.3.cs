namespace ExcelAddIn.Comun
{
    public static partial class Validators
    {
    }
}
