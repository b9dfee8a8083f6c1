/*
 * Extends the base sender with document number, closing number, print date and fiscal printer
 * serial number, each stored under its own key in the shared attribute dictionary.
 */
namespace FiscalPrint.Wrappers
{
    public class DocumentSender : BaseSender
    {
        public DocumentSender() : base()
        {

        }

        public void SetDocumentNo(string documentNo)
        {
            AddValue("document_no", documentNo);
        }

        public string GetDocumentNo()
        {
            return (string)GetValue("document_no");
        }

        public void SetClosingNo(string closingNo)
        {
            AddValue("closing_no", closingNo);
        }

        public string GetClosingNo()
        {
            return (string)GetValue("closing_no");
        }

        public void SetPrintDate(string printDate)
        {
            AddValue("print_date", printDate);
        }
        
        /// <summary>
        /// Stores its argument under fiscal_printer_serial_no; as with every setter here, a second
        /// call throws because the key already exists.
        /// </summary>
        public void SetPrinterSerialNo(string closingNo)
        {
            AddValue("fiscal_printer_serial_no", closingNo);
        }

        public string GetPrinterSerialNo()
        {
            return (string)GetValue("fiscal_printer_serial_no");
        }

        public string GetPrintDate()
        {
            return (string)GetValue("print_date");
        }
    }
}
