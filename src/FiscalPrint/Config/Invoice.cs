/*
 * Carries the send_barcode setting as a boolean that defaults to false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FiscalPrint.Config
{
    public class Invoice
    {
        public bool send_barcode
        {
            get;
            set;
        }
    }
}
