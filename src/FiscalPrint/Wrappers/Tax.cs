/*
 * Holds one tax entry: its value and name, a rate, a base amount and a tax amount.
 */
namespace FiscalPrint.Wrappers
{
    public class Tax
    {
        public string tax_value { get; set; }
        public string tax_name { get; set; }
        public double tax_rate { get; set; }
        public double tax_base_amount { get; set; }
        public double tax_amount { get; set; }
    }
}
