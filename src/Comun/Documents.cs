namespace ExcelAddIn.Comun
{
    /// <summary>
    /// The sheets of the accounting workbook, one value each.
    /// </summary>
    public enum Documents
    {
        Catalogo,
        Poliza,
        Balanza,
        Transaccion,
        CompraNacional,
        OtraCompraNacional,
        CompraExtranjera,
        Cheque,
        Transferencia,
        OtroMetodoPago,
        AuxiliarCuentas,
        DetalleAuxiliarCuentas,
        AuxiliarFolios,
        ComprobanteNacional,
        OtroComprobanteNacional,
        ComprobanteExtranjero
    }
}
