/*
 * Works out document totals and payment sums for fiscal receipts from a DocumentReceiver's lines
 * and payments, and checks printers against the local database. GetDiscount and CalculateTotalLine
 * produce line totals, which CalculateGrandTotal sums per tax rate. The payment sums split
 * payments into fiscal and other currencies by currency prefix and leave out FBTT-coded payments
 * by method value. GetDifferenceAmount compares the grand total, raised by 3% of other-currency
 * payments when FBTT is enabled, with what was paid. Most results are rounded to two decimals and
 * logged.
 */
namespace LocalPrinting.Printers
{
    using FiscalPrint.DataBases;
    using FiscalPrint.Logger;
    using FiscalPrint.Printers;
    using FiscalPrint.Wrappers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LocalPrinting.Wrappers;

    /// <summary>
    /// GeneralUtils which contains all common methods for calculating amounts as payments, change and getting lines for receipts
    /// </summary>
    public class GeneralUtils
    {
        /// <summary>
        /// Multiplier used by GetFBTTAmount: other-currency payments of 50.00 give 1.50.
        /// </summary>
        public const double FBTT_RATE = 0.03;
        /// <summary>
        /// Prefix test: any payment method value starting with this is left out of the payment
        /// sums, as is the exact FBTT_CALCULATED value.
        /// </summary>
        public const string FBTT_EXCLUDED = "IGTF_P";
        /// <summary>
        /// Matched exactly and case-sensitively by IsFBTT; payments with this value are totalled
        /// only by GetFBTTPaymentAmount.
        /// </summary>
        public const string FBTT_CALCULATED = "IGTF";
        public const string DIFFERENCE_PAYMENT_CODE = "DPM";
        /// <summary>
        /// Prefix test on currency codes: anything starting with it counts as fiscal currency, and
        /// everything else counts as other currency.
        /// </summary>
        public const string FISCAL_CURRENCY = "VE";
        public const string FIRMWARE_VERSION_V01 = "V01";
        public const string FIRMWARE_VERSION_V02 = "V02";
        public const string FIRMWARE_VERSION_V03 = "V03";
        public const string FIRMWARE_VERSION_V04 = "V04";
        public const string FIRMWARE_VERSION_V05 = "V05";
        public const string FIRMWARE_VERSION_V06 = "V06";
        public const string FIRMWARE_VERSION_V07 = "V07";
        public const string FIRMWARE_VERSION_V08 = "V08";
        public const string FIRMWARE_VERSION_V09 = "V09";
        public const string FIRMWARE_VERSION_V10 = "V10";


        /// <summary>
        /// Calculate the grand total of the document, adding the tax of each rate to its base amount
        /// </summary>
        /// <param name="document"></param>
        public static double CalculateGrandTotal(DocumentReceiver document)
        {
            double grandTotal = 0;

            Dictionary<double, double> totalByRate = new Dictionary<double, double>();

            foreach (InvoiceLine invoiceLine in document.lines)
            {
                double totalLine = CalculateTotalLine(
                    GetDiscount(
                        invoiceLine.product_price_list, 
                        invoiceLine.product_price,
                        invoiceLine.discount,
                        document.invoice.discount_printed
                    ),
                    invoiceLine.quantity);
                // Rates are double keys, so 16 and 16.0000001 form separate groups and are taxed
                // separately.
                if (!totalByRate.ContainsKey(invoiceLine.tax_rate))
                {
                    totalByRate.Add(invoiceLine.tax_rate, totalLine);
                }
                else
                {
                    totalLine = totalLine + totalByRate[invoiceLine.tax_rate];
                    totalByRate[invoiceLine.tax_rate] = totalLine;
                }
            }
            foreach (KeyValuePair<double, double> kvp in totalByRate)
            {
                LoggerManager.GetInstance().Information("Tax Rate[" + kvp.Key + "] Base Amount[" + kvp.Value + "]");
                // The tax part uses the unrounded base and treats the rate as a percentage, so a
                // rate of 12 multiplies the base by 0.12.
                grandTotal = grandTotal + Math.Round(kvp.Value, 2) + (kvp.Value * (kvp.Key / 100)); // Do not remove "Math.Round" function
            }
            grandTotal = Math.Round(grandTotal, 2);
            LoggerManager.GetInstance().Information("Grand Total: " + grandTotal);
            return grandTotal;
        }

        /// <summary>
        /// Calculate the total amount of an invoice line from its price and quantity
        /// </summary>
        /// <param name="price"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static double CalculateTotalLine(double price, double quantity)
        {
            // Both factors are rounded to cents before multiplying, and the product is rounded
            // again: price 2.499 and quantity 3 give 2.50 x 3 = 7.50.
            double totalLine = Math.Round(price, 2) * Math.Round(quantity, 2);
            LoggerManager.GetInstance().Information("Total Lines: " + totalLine);
            return Math.Round(totalLine, 2);
        }

        /// <summary>
        /// Get the price to print, using the list price when the discount is printed
        /// </summary>
        /// <param name="priceList"></param>
        /// <param name="price"></param>
        /// <param name="discount"></param>
        /// <param name="isPrintDiscount"></param>
        public static double GetDiscount(double priceList, double price, double discount, bool isPrintDiscount)
        {
            // Returns a price, not a discount amount. The list price replaces the net price only
            // when the discount is printed, a discount is set, the two prices differ and the list
            // price is positive. Example: list 100, price 90, discount 10 gives 100 when printed
            // and 90 otherwise.
            if(isPrintDiscount
                && discount != 0
                && priceList != price
                && priceList > 0)
            {
                price = priceList;
            }
            return price;
        }

        /// <summary>
        /// Skips zero and FBTT payments, rounds each remaining amount and merges payments that
        /// share a PaymentReference key. The first newly keyed payment above the grand total has
        /// the FBTT payment total taken off, once per call. Example: grand total 100, a payment of
        /// 103 and an FBTT payment of 3 leave a grouped amount of 100.
        /// </summary>
        public static Dictionary<string, PaymentReference> GetGroupedPayments(DocumentReceiver document, bool isFBTTEnabled)
        {
            bool isFBTTApplied = false;
            Dictionary<string, PaymentReference> _groupedPayments = new Dictionary<string, PaymentReference>();
            foreach (Payment payment in document.payments.Where(payment => payment.converted_amount != 0 && !IsFBTT(payment.payment_method_value)))
            {
                double convertedAmount = Math.Round(payment.converted_amount, 2);

                string key = PaymentReference.GetKey(payment);

                if (_groupedPayments.ContainsKey(key))
                {
                    // ADD AMOUNT
                    PaymentReference paymentReference = _groupedPayments[key];
                    paymentReference.AddConvertedAmount(convertedAmount);
                    _groupedPayments[key] = paymentReference;
                }
                else
                {
                    // The check below compares the reference's own converted_amount, not the
                    // rounded convertedAmount, and recomputes the grand total for every new key;
                    // amounts added later to an existing key are never checked.
                    PaymentReference paymentReference = new PaymentReference(payment);
                    //IGTF Fix print amount when FBTT is enabled and payment is greater than invoice amount
                    if (isFBTTEnabled && !isFBTTApplied && CalculateGrandTotal(document) < paymentReference.converted_amount)
                    {
                        paymentReference.converted_amount = paymentReference.converted_amount - GetFBTTPaymentAmount(document);
                        isFBTTApplied = true;
                    }
                    _groupedPayments.Add(key, paymentReference);
                }
            }

            return _groupedPayments;
        }


        /// <summary>
        /// Split a text into chunks of the given size
        /// </summary>
        /// <param name="str"></param>
        /// <param name="chunkSize"></param>
        /// <returns></returns>
        public static IEnumerable<string> SplitText(string str, int chunkSize)
        {
            // Null text or a non-positive size gives an empty sequence instead of throwing.
            if (str == null || chunkSize <= 0)
            {
                return Enumerable.Empty<string>();
            }

            try
            {
                // Yields length / chunkSize + 1 pieces, with the last one holding the remainder:
                // "abcdefg" with size 3 gives "abc", "def", "g". When the length is an exact
                // multiple, the last piece is empty, and an empty string gives one empty piece.
                // Pieces are built lazily as the result is enumerated.
                return Enumerable.Range(0, str.Length / chunkSize + 1)
                    .Select(i =>
                    {
                        int length = i * chunkSize + chunkSize <= str.Length ? chunkSize : str.Length - i * chunkSize;
                        return str.Substring(i * chunkSize, length);
                    });
            }
            catch (Exception ex)
            {
                LoggerManager.GetInstance().Error("SplitText Error: " + ex);
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Get the Total of all the Payment Lines
        /// </summary>
        /// <param name="document"></param>
        public static double GetTotalPayment(DocumentReceiver document)
        {
            // FBTT-coded payments are left out of both parts, and the other-currency part may
            // already have the FBTT payment total subtracted.
            double totalPayment = GetTotalPaymentOtherCurrency(document) + GetTotalPaymentFiscalCurrency(document);

            LoggerManager.GetInstance().Information("Total Payment: " + totalPayment);
            return totalPayment;
        }


        /// <summary>
        /// Is the received paymentMethodValue FBTT.
        /// </summary>
        /// <param name="paymentMethodValue"></param>
        public static bool IsExcludedOfFBTT(string paymentMethodValue)
        {
            // True for the exact FBTT_CALCULATED value or any value starting with FBTT_EXCLUDED; a
            // null value throws NullReferenceException.
            return IsFBTT(paymentMethodValue) || paymentMethodValue.StartsWith(FBTT_EXCLUDED);
        }

        public static bool IsFBTT(string paymentMethodValue)
        {
            return paymentMethodValue.Equals(FBTT_CALCULATED);
        }

        /// <summary>
        /// Is the received currency a Fiscal Currency (Ex: VE.BOLIVAR)
        /// </summary>
        /// <param name="currencyCode"></param>
        public static bool IsFiscalCurrency(string currencyCode)
        {
            return currencyCode.StartsWith(FISCAL_CURRENCY);
        }

        /// <summary>
        /// Gets the total of Payments made in other Currencies
        /// </summary>
        /// <param name="document"></param>
        public static double GetTotalPaymentOtherCurrency(DocumentReceiver document)
        {
            // Both sums cover the same non-FBTT foreign payments, each rounded to cents, with the
            // absolute value of the sum taken. The first counts only positive amounts and is used
            // for the grand-total test. The second also includes negatives and is the value
            // returned.
            double TotalAmountOtherCurrenciesPayments = Math.Abs(document.payments.Where(payment => payment.converted_amount > 0 && !IsFiscalCurrency(payment.currency_code) && !IsExcludedOfFBTT(payment.payment_method_value)).Sum(payment => Math.Round(payment.converted_amount, 2)));
            double rawTotalAmountOtherCurrenciesPayments = Math.Abs(document.payments.Where(payment => payment.converted_amount != 0 && !IsFiscalCurrency(payment.currency_code) && !IsExcludedOfFBTT(payment.payment_method_value)).Sum(payment => Math.Round(payment.converted_amount, 2)));
            rawTotalAmountOtherCurrenciesPayments = Math.Round(rawTotalAmountOtherCurrenciesPayments, 2);

            // Check if Payment Amount is greater that grandTotal
            if (CalculateGrandTotal(document) < TotalAmountOtherCurrenciesPayments)
            {
                // Example: payments 103 and -5, grand total 100 and FBTT payments of 3 give 103 >
                // 100, so the result is 98 - 3 = 95.
                rawTotalAmountOtherCurrenciesPayments = rawTotalAmountOtherCurrenciesPayments - GetFBTTPaymentAmount(document);
            }

            LoggerManager.GetInstance().Information("Total Other Currencies Payment Amount: " + rawTotalAmountOtherCurrenciesPayments);
            return rawTotalAmountOtherCurrenciesPayments;
        }   

        
        /// <summary>
        /// Gets the total of FBTT payments
        /// </summary>
        /// <param name="document"></param>
        public static double GetFBTTPaymentAmount(DocumentReceiver document)
        {
            // Each FBTT payment is made positive and rounded before summing, so 3.00 and -3.00 add
            // up to 6.00 rather than cancelling.
            double totalFbttPaymentAmount = Math.Abs(document.payments.Where(payment => payment.converted_amount != 0 && IsFBTT(payment.payment_method_value)).Sum(payment => Math.Round(Math.Abs(payment.converted_amount), 2)));
            totalFbttPaymentAmount = Math.Round(totalFbttPaymentAmount, 2);

            LoggerManager.GetInstance().Information("Total FBTT Payment Amount: " + totalFbttPaymentAmount);
            return totalFbttPaymentAmount;
        }

        /// <summary>
        /// Gets the total of Payments made in Fiscal Currency
        /// </summary>
        /// <param name="document"></param>
        public static double GetTotalPaymentFiscalCurrency(DocumentReceiver document)
        {
            // Unlike the other-currency sum, no positive-only test or FBTT subtraction applies
            // here; negatives reduce the sum before its absolute value is taken.
            double TotalAmountFiscalCurrenciesPayments = Math.Abs(document.payments.Where(payment => payment.converted_amount != 0 && IsFiscalCurrency(payment.currency_code) && !IsExcludedOfFBTT(payment.payment_method_value)).Sum(payment => Math.Round(payment.converted_amount, 2)));
            TotalAmountFiscalCurrenciesPayments = Math.Round(TotalAmountFiscalCurrenciesPayments, 2);

            LoggerManager.GetInstance().Information("Total Fiscal Currencies Payment Amount: " + TotalAmountFiscalCurrenciesPayments);
            return TotalAmountFiscalCurrenciesPayments;
        }


        public static double GetDifferenceAmount(DocumentReceiver document, bool isFBTTEnabled)
        {
            // A positive result means money is still owed. Example: grand total 100, paid 50 in
            // foreign and 50 in fiscal currency, gives 0 with FBTT disabled and 1.50 with it
            // enabled.
            double grandTotal = CalculateGrandTotal(document);
            double totalPayment = GetTotalPayment(document);
            if (isFBTTEnabled)
            {
                grandTotal += GetFBTTAmount(document);
            }
            double differenceAmount = Math.Round(grandTotal - totalPayment, 2);

            LoggerManager.GetInstance().Information("Difference Amount: " + differenceAmount);
            return differenceAmount;
        }

        public static double GetFBTTAmount(DocumentReceiver document)
        {
            double totalPayment = GetTotalPaymentOtherCurrency(document);
            totalPayment = Math.Round(totalPayment * FBTT_RATE, 2);

            LoggerManager.GetInstance().Information("Total FBTT Amount: " + totalPayment);
            return totalPayment;
        }

        /// <summary>
        /// Check if the received printerSerial is FBTT Printer
        /// </summary>
        /// <param name="serialNo"></param>
        public static bool IsFBTTEnabled(string serialNo){
            // Gives true only for a printer found by serial number whose firmware version equals
            // V02 exactly; an unknown serial or any other version gives false.
            Printer printer = DatabaseManager.GetInstance().GetPrinterFromSerialNo(serialNo);
            bool isFBTTEnabled = false;
            if(printer != null) {
                if(printer.GetFirmwareVersion() != null && printer.GetFirmwareVersion().Equals(FIRMWARE_VERSION_V02)) {
                    isFBTTEnabled = true;
                }
                LoggerManager.GetInstance().Information("FBTT is Enabled");
            }
            else{
                LoggerManager.GetInstance().Information("FBTT is Disabled");
            }
            return isFBTTEnabled;
        }

        /// <summary>
        /// Validating the printer serial number it is in local database
        /// </summary>
        /// <param name="serialNo"></param>
        public static void ValidatePrinter(string serialNo)
        {
            // Throws a general Exception naming the serial when the database has no printer for
            // it; otherwise it returns without doing anything.
            if(DatabaseManager.GetInstance().GetPrinterFromSerialNo(serialNo) == null){
                throw new Exception("Unknow printer \"" + serialNo + "\", please setup this using firmware setup");
            }
        }
    }
}
