/*
 * Carries one document's header data as settable properties: document identity and dates, reversal
 * references, business partner and address details, sales references, totals and print flags.
 * Dates are held as strings and amounts as doubles, with no parsing or checking here.
 */
using System;

namespace FiscalPrint.Wrappers
{
    /// <summary>
    /// Shares its name with FiscalPrint.Config.Invoice; code that imports both namespaces must
    /// qualify which one it means.
    /// </summary>
    public class Invoice
    {
        public string document_uuid { get; set; }
        public string document_type { get; set; }
        public string reversal_document_no { get; set; }
        public string reversal_fiscal_printer_no { get; set; }
        /// <summary>
        /// String and string are the same type, so this property behaves like the other date
        /// fields.
        /// </summary>
        public String reversal_document_date { get; set; }
        public string document_no { get; set; }
        public string document_date { get; set; }
        public string address_1 { get; set; }
        public string address_2 { get; set; }
        public string address_3 { get; set; }
        public string address_4 { get; set; }
        public string business_partner_name { get; set; }
        public string business_partner_tax_id { get; set; }
        public string business_partner_duns { get; set; }
        public string city_name { get; set; }
        public string country_name { get; set; }
        public string region_name { get; set; }
        public string description { get; set; }
        public string document_note { get; set; }
        public string po_reference_no { get; set; }
        public string so_reference_no { get; set; }
        public string sales_representative_value { get; set; }
        public string sales_representative_name { get; set; }
        public string sales_region_value { get; set; }
        public string sales_region_name { get; set; }
        public string payment_term { get; set; }
        public string document_type_name { get; set; }
        public string delivery_address { get; set; }
        public string delivery_phone { get; set; }
        public string warehouse_name { get; set; }
        public string amount_in_words { get; set; }
        public Double total_lines { get; set; }
        public Double grand_total { get; set; }
        public string pos_name { get; set; }
        public bool discount_printed { get; set; }
        /// <summary>
        /// An int, unlike the Double quantity on InvoiceLine; unset numeric and bool fields read as
        /// 0 and false.
        /// </summary>
        public int products_quantities { get; set; }
        public Boolean force_printing { get; set; }
    }
}
