/*
 * Carries one line of a document: product identity, barcode and descriptions, plus discount,
 * price, list price, tax rate and quantity as doubles.
 */
using System;

namespace FiscalPrint.Wrappers
{
    public class InvoiceLine
    {
        public string product_value { get; set; }
        public string product_name { get; set; }
        public string product_description { get; set; }
        public string product_barcode { get; set; }
        public string line_description { get; set; }
        public Double discount { get; set; }
        public Double product_price { get; set; }
        public Double product_price_list { get; set; }
        public Double tax_rate { get; set; }
        public Double quantity { get; set; }
    }
}
