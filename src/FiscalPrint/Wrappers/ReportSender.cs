/*
 * Extends the base sender with the last invoice, credit memo, debit memo, non-fiscal and closing
 * numbers, each kept as a string under its own last_ key in the shared attribute dictionary.
 */
namespace FiscalPrint.Wrappers
{
    public class ReportSender : BaseSender
    {
        public ReportSender() : base()
        {

        }

        /// <summary>
        /// Like every setter here, this adds a new key, so calling it twice on one sender throws;
        /// getters return null for numbers never set.
        /// </summary>
        public void SetLastInvoiceNo(string lastInvoiceNo)
        {
            AddValue("last_invoice_no", lastInvoiceNo);
        }

        public string GetLastInvoiceNo()
        {
            return (string)GetValue("last_invoice_no");
        }

        public void SetLastCreditMemoNo(string lastCreditMemoNo)
        {
            AddValue("last_credit_memo_no", lastCreditMemoNo);
        }

        public string GetLastCreditMemoNo()
        {
            return (string)GetValue("last_credit_memo_no");
        }

        public void SetLastDebitMemoNo(string lastDebitMemoNo)
        {
            AddValue("last_debit_memo_no", lastDebitMemoNo);
        }

        public string GetLastDebitMemoNo()
        {
            return (string)GetValue("last_debit_memo_no");
        }

        public void SetLastNonFiscalNo(string lastNonFiscalNo)
        {
            AddValue("last_non_fiscal_no", lastNonFiscalNo);
        }

        public string GetLastNonFiscalNo()
        {
            return (string)GetValue("last_non_fiscal_no");
        }

        /// <summary>
        /// Uses last_closing_no, a key distinct from the closing_no key that DocumentSender writes.
        /// </summary>
        public void SetLastClosingNo(string closingNo)
        {
            AddValue("last_closing_no", closingNo);
        }

        public string GetLastClosingNo()
        {
            return (string)GetValue("last_closing_no");
        }
    }
}
