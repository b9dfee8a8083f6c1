/*
 * Stores five last-number values (invoice, credit memo, debit memo, non-fiscal and closing) in the
 * inherited BaseSender store, each setter calling AddValue and each getter calling GetValue under
 * the same fixed key.
 */
namespace FiscalPrint.Wrappers
{
    public class StatusSender : BaseSender
    {
        /// <summary>
        /// The empty body leaves any setup to BaseSender's parameterless constructor, which runs
        /// first.
        /// </summary>
        public StatusSender()
        {
        }

        public void SetLastInvoiceNo(string lastInvoiceNo)
        {
            // The key literal is written again in the matching getter; both must stay identical or
            // the getter looks up a different key.
            this.AddValue("last_invoice_no", lastInvoiceNo);
        }

        public string GetLastInvoiceNo()
        {
            return (string)this.GetValue("last_invoice_no");
        }

        public void SetLastCreditMemoNo(string lastCreditMemoNo)
        {
            this.AddValue("last_credit_memo_no", lastCreditMemoNo);
        }

        public string GetLastCreditMemoNo()
        {
            return (string)this.GetValue("last_credit_memo_no");
        }

        public void SetLastDebitMemoNo(string lastDebitMemoNo)
        {
            this.AddValue("last_debit_memo_no", lastDebitMemoNo);
        }

        public string GetLastDebitMemoNo()
        {
            return (string)this.GetValue("last_debit_memo_no");
        }

        public void SetLastNonFiscalNo(string lastNonFiscalNo)
        {
            this.AddValue("last_non_fiscal_no", lastNonFiscalNo);
        }

        public string GetLastNonFiscalNo()
        {
            return (string)this.GetValue("last_non_fiscal_no");
        }

        public void SetLastClosingNo(string closingNo)
        {
            this.AddValue("last_closing_no", closingNo);
        }

        public string GetLastClosingNo()
        {
            return (string)this.GetValue("last_closing_no");
        }
    }
}
