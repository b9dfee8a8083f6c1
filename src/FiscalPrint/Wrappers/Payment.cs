/*
 * Carries one payment: its reference, date text, description, currency code, tender type and
 * payment method as value-name pairs, and amount plus converted_amount as doubles.
 */
using System;

namespace FiscalPrint.Wrappers
{
    public class Payment
    {
        public string reference_no { get; set; }
        public string payment_date { get; set; }
        public string description { get; set; }
        public string currency_code { get; set; }
        public string tender_type_value { get; set; }
        public string tender_type_name { get; set; }
        public string payment_method_value { get; set; }
        public string payment_method_name { get; set; }
        public Double amount { get; set; }
        public Double converted_amount { get; set; }
    }
}
