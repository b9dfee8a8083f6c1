/*
 * These xUnit facts pin down, with worked numbers, the totals GeneralUtils computes from a
 * DocumentReceiver: the grand total with per-line rounding and tax, payment sums split by
 * currency, FBTT amounts, and payments grouped by currency and tender. Two helpers build each
 * document in memory, so no printer or service is involved.
 */
using FiscalPrint.Wrappers;
using LocalPrinting.Printers;
using LocalPrinting.Wrappers;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// The totals that the fiscal printers' payments rest on.
    /// </summary>
    public class GeneralUtilsTests
    {
        /// <summary>
        /// Each line array is price, quantity, tax rate and an optional list price; a fourth value
        /// also sets discount to 10, otherwise list price and discount are 0.
        /// </summary>
        private static DocumentReceiver Document(bool discountPrinted, double[][] lines, params Payment[] payments)
        {
            return new DocumentReceiver
            {
                invoice = new Invoice { discount_printed = discountPrinted },
                lines = lines.Select(line => new InvoiceLine { product_price = line[0], quantity = line[1], tax_rate = line[2], product_price_list = line.Length > 3 ? line[3] : 0, discount = line.Length > 3 ? 10 : 0 }).ToList(),
                payments = payments.ToList()
            };
        }

        /// <summary>
        /// Method defaults to "EF" and tender to "X", so payments differ only in what a test
        /// passes.
        /// </summary>
        private static Payment Pay(string currency, double amount, string method = "EF", string tender = "X")
        {
            return new Payment { currency_code = currency, converted_amount = amount, payment_method_value = method, tender_type_value = tender };
        }

        [Fact]
        public void GrandTotalRoundsEachLineAndAddsEachRatesTax()
        {
            // 10.00 and 5.50 at 16% give 15.50 + 2.48; 2.499 x 3 is taken as 2.50 x 3 at 0%.
            double[][] lines = { new[] { 10.0, 1, 16 }, new[] { 5.5, 1, 16 }, new[] { 2.499, 3, 0 } };
            // 15.50 + 2.48 + 7.50 sums to 25.48.
            Assert.Equal(25.48, GeneralUtils.CalculateGrandTotal(Document(false, lines)));
            // A printed discount shows the list price.
            double[][] discounted = { new[] { 10.0, 1, 16, 12.5 } };
            // The list price is used: 12.50 + 16% tax of 2.00 gives 14.50.
            Assert.Equal(14.5, GeneralUtils.CalculateGrandTotal(Document(true, discounted)));
            // Without discount_printed the product price is used: 10.00 + 1.60 gives 11.60.
            Assert.Equal(11.6, GeneralUtils.CalculateGrandTotal(Document(false, discounted)));
        }

        [Fact]
        public void PaymentTotalsSplitByCurrencyAndLeaveTheFbttOut()
        {
            double[][] lines = { new[] { 100.0, 1, 0 } };
            DocumentReceiver document = Document(false, lines, Pay("VES", 40), Pay("USD", 60), Pay("USD", 1.8, "IGTF"), Pay("USD", 5, "IGTF_P1"));
            // Only the plain USD payment counts; both the IGTF and IGTF_P1 payments are left out.
            Assert.Equal(60, GeneralUtils.GetTotalPaymentOtherCurrency(document));
            Assert.Equal(40, GeneralUtils.GetTotalPaymentFiscalCurrency(document));
            Assert.Equal(100, GeneralUtils.GetTotalPayment(document));
            // Only the IGTF payment counts as FBTT here, not the IGTF_P1 one.
            Assert.Equal(1.8, GeneralUtils.GetFBTTPaymentAmount(document));

            // Foreign payments over the grand total hold the FBTT paid in them.
            DocumentReceiver over = Document(false, lines, Pay("USD", 103), Pay("USD", 3, "IGTF"));
            // The USD 103 counts as 100, its 103 less the 3 paid by the IGTF payment.
            Assert.Equal(100, GeneralUtils.GetTotalPaymentOtherCurrency(over));
        }

        [Fact]
        public void WithFbttTheForeignPartOwesThreePercentMore()
        {
            double[][] lines = { new[] { 50.0, 1, 0 } };
            DocumentReceiver document = Document(false, lines, Pay("VES", 20), Pay("USD", 30));
            // 3% of the USD 30 gives 0.90; the VES 20 adds nothing.
            Assert.Equal(0.9, GeneralUtils.GetFBTTAmount(document));
            // VES 20 and USD 30 cover the 50 total, so with FBTT only the 0.90 is still owed.
            Assert.Equal(0.9, GeneralUtils.GetDifferenceAmount(document, true));
            Assert.Equal(0, GeneralUtils.GetDifferenceAmount(document, false));
            // VES 45 against a 50 total leaves 5 unpaid.
            Assert.Equal(5, GeneralUtils.GetDifferenceAmount(Document(false, lines, Pay("VES", 45)), false));
        }

        [Fact]
        public void PaymentsAreGroupedByCurrencyAndTender()
        {
            double[][] lines = { new[] { 100.0, 1, 0 } };
            DocumentReceiver document = Document(false, lines, Pay("USD", 10), Pay("USD", 20), Pay("USD", 5, "EF", "K"), Pay("VES", 30), Pay("VES", 0), Pay("USD", 1, "IGTF"));
            Dictionary<string, PaymentReference> groups = GeneralUtils.GetGroupedPayments(document, false);
            // Keys read number_currency_tender, with 1 for USD and 2 for VES; tender K gets its
            // own group.
            Assert.Equal(new[] { "1_USD_K", "1_USD_X", "2_VES_X" }, groups.Keys.OrderBy(key => key));
            // 10 + 20 gives 30, so the USD 1 IGTF payment is not added to its currency's group.
            Assert.Equal(30, groups["1_USD_X"].converted_amount);
            Assert.Equal(5, groups["1_USD_K"].converted_amount);

            // With FBTT, a first payment over the grand total leaves out the FBTT paid.
            DocumentReceiver over = Document(false, lines, Pay("USD", 103), Pay("USD", 3, "IGTF"));
            // With FBTT the 103 drops to 100, less the 3 paid as IGTF.
            Assert.Equal(100, GeneralUtils.GetGroupedPayments(over, true)["1_USD_X"].converted_amount);
            Assert.Equal(103, GeneralUtils.GetGroupedPayments(over, false)["1_USD_X"].converted_amount);
        }
    }
}
