/*
 * Persists fiscal-printing data in a local SQLite file. It creates the tables, saves an invoice
 * with its lines, taxes and payments, records printer responses, and looks up or stores printers.
 * A shared instance is reached through GetInstance and holds no connection between calls: every
 * public method opens its own connection through GetConnection and disposes it at the end of its
 * using block. All SQL text and the timestamp format come from DocumentStatement.
 * InitializeDatabase has to run before the other methods so the tables exist, and both SaveInvoice
 * and SavePrinterResponse write an invoice_id that links rows to a saved invoice.
 */
using System;
using System.Text;
using FiscalPrint.Wrappers;
using Microsoft.Data.Sqlite;
using FiscalPrint.Printers;

namespace FiscalPrint.DataBases
{
    public class DatabaseManager
    {
        /// <summary>
        /// The shared instance, created lazily by GetInstance and kept for the life of the process.
        /// </summary>
        private static DatabaseManager instance;

        /// <summary>
        /// Returns the shared instance, constructing it on the first call and handing back the same
        /// object afterwards.
        /// </summary>
        public static DatabaseManager GetInstance()
        {
            if(instance == null)
            {
                instance = new DatabaseManager();
            }

            return instance;
        }

        /// <summary>
        /// Creates the six tables by running each create statement in turn on one connection:
        /// invoice, invoice line, invoice tax, invoice payment, printer response and printer. A
        /// statement that throws stops the remaining ones, and the using block still disposes the
        /// connection.
        /// </summary>
        public void InitializeDatabase()
        {
            using (var connection = GetConnection())
            {
                var invoiceTableCmd = new SqliteCommand(DocumentStatement.INVOICE_CREATE_STATEMENT
                    , connection);
                invoiceTableCmd.ExecuteReader();

                var invoiceLineTableCmd = new SqliteCommand(
                        DocumentStatement.INVOICE_LINE_CREATE_STATEMENT
                       , connection);
                invoiceLineTableCmd.ExecuteReader();

                var invoiceTaxTableCmd = new SqliteCommand(
                       DocumentStatement.INVOICE_TAX_CREATE_STATEMENT
                       , connection);
                invoiceTaxTableCmd.ExecuteReader();

                var invoicePaymentTableCmd = new SqliteCommand(
                       DocumentStatement.INVOICE_PAYMENT_CREATE_STATEMENT
                       , connection);
                invoicePaymentTableCmd.ExecuteReader();

                var printerResponseTableCmd = new SqliteCommand(
                       DocumentStatement.PRINTER_RESPONSE_CREATE_STATEMENT
                       , connection);
                printerResponseTableCmd.ExecuteReader();

                var printerTableCmd = new SqliteCommand(
                       DocumentStatement.PRINTER_CREATE_STATEMENT
                       , connection);
                printerTableCmd.ExecuteReader();

                connection.Close();
                Console.WriteLine("Database Created");
            }
        }

        /// <summary>
        /// Writes one invoice header and then its child rows, returning the header's id or -1 if
        /// the header insert affected no rows. document.lines, document.taxes and document.payments
        /// must be non-null, and an empty collection just skips its loop. For a document with two
        /// lines, one tax and one payment, five inserts run and each child row gets the header's id
        /// in $invoice_id.
        /// </summary>
        public int SaveInvoice(DocumentReceiver document)
        {
            // Stays -1 unless the header insert reports at least one affected row; the loops below
            // use whatever value it holds, so in that case the child rows carry -1.
            int invoiceId = -1;

            using (var connection = GetConnection())
            {
                var invoiceCmd = connection.CreateCommand();
                invoiceCmd.CommandText = DocumentStatement.INVOICE_INSERT_STATEMENT;
                Console.WriteLine("document.invoice.document_uuid: " + 
                        document.invoice.document_uuid);

                // Text fields go through GetValidText so a null becomes an empty string; the
                // numeric fields further down are passed as they are.
                invoiceCmd.Parameters.AddWithValue("$document_uuid", GetValidText(document.invoice.document_uuid));
                invoiceCmd.Parameters.AddWithValue("$document_type", GetValidText(document.invoice.document_type));
                invoiceCmd.Parameters.AddWithValue("$reversal_document_no", GetValidText(document.invoice.reversal_document_no));
                invoiceCmd.Parameters.AddWithValue("$reversal_fiscal_printer_no", GetValidText(document.invoice.reversal_fiscal_printer_no));
                invoiceCmd.Parameters.AddWithValue("$reversal_document_date", GetValidText(document.invoice.reversal_document_date));
                invoiceCmd.Parameters.AddWithValue("$document_no", GetValidText(document.invoice.document_no));
                invoiceCmd.Parameters.AddWithValue("$document_date", GetValidText(document.invoice.document_date));
                invoiceCmd.Parameters.AddWithValue("$address_1", GetValidText(document.invoice.address_1));
                invoiceCmd.Parameters.AddWithValue("$address_2", GetValidText(document.invoice.address_2));
                invoiceCmd.Parameters.AddWithValue("$address_3", GetValidText(document.invoice.address_3));
                invoiceCmd.Parameters.AddWithValue("$address_4", GetValidText(document.invoice.address_4));
                invoiceCmd.Parameters.AddWithValue("$business_partner_name", GetValidText(document.invoice.business_partner_name));
                invoiceCmd.Parameters.AddWithValue("$business_partner_tax_id", GetValidText(document.invoice.business_partner_tax_id));
                invoiceCmd.Parameters.AddWithValue("$business_partner_duns", GetValidText(document.invoice.business_partner_duns));
                invoiceCmd.Parameters.AddWithValue("$city_name", GetValidText(document.invoice.city_name));
                invoiceCmd.Parameters.AddWithValue("$country_name", GetValidText(document.invoice.country_name));
                invoiceCmd.Parameters.AddWithValue("$region_name", GetValidText(document.invoice.region_name));
                invoiceCmd.Parameters.AddWithValue("$description", GetValidText(document.invoice.description));
                invoiceCmd.Parameters.AddWithValue("$document_note", GetValidText(document.invoice.document_note));
                invoiceCmd.Parameters.AddWithValue("$po_reference_no", GetValidText(document.invoice.po_reference_no));
                invoiceCmd.Parameters.AddWithValue("$so_reference_no", GetValidText(document.invoice.so_reference_no));
                invoiceCmd.Parameters.AddWithValue("$sales_representative_value", GetValidText(document.invoice.sales_representative_value));
                invoiceCmd.Parameters.AddWithValue("$sales_representative_name", GetValidText(document.invoice.sales_representative_name));
                invoiceCmd.Parameters.AddWithValue("$sales_region_value", GetValidText(document.invoice.sales_region_value));
                invoiceCmd.Parameters.AddWithValue("$sales_region_name", GetValidText(document.invoice.sales_region_name));
                invoiceCmd.Parameters.AddWithValue("$payment_term", GetValidText(document.invoice.payment_term));
                invoiceCmd.Parameters.AddWithValue("$document_type_name", GetValidText(document.invoice.document_type_name));
                invoiceCmd.Parameters.AddWithValue("$delivery_address", GetValidText(document.invoice.delivery_address));
                invoiceCmd.Parameters.AddWithValue("$delivery_phone", GetValidText(document.invoice.delivery_phone));
                invoiceCmd.Parameters.AddWithValue("$warehouse_name", GetValidText(document.invoice.warehouse_name));
                invoiceCmd.Parameters.AddWithValue("$amount_in_words", GetValidText(document.invoice.amount_in_words));
                invoiceCmd.Parameters.AddWithValue("$total_lines", document.invoice.total_lines);
                invoiceCmd.Parameters.AddWithValue("$grand_total", document.invoice.grand_total);
                invoiceCmd.Parameters.AddWithValue("$pos_name", GetValidText(document.invoice.pos_name));
                invoiceCmd.Parameters.AddWithValue("$discount_printed", document.invoice.discount_printed);
                invoiceCmd.Parameters.AddWithValue("$products_quantities", document.invoice.products_quantities);
                // The created time is read from the local clock here, and each child row below
                // reads the clock again, so timestamps within one save can differ slightly.
                invoiceCmd.Parameters.AddWithValue("$created", GetNow());

                // GetLastId is called on this connection right after the header insert and before
                // any child insert, the point where the header is the most recent row written.
                if (invoiceCmd.ExecuteNonQuery() > 0)
                {
                    invoiceId = GetLastId(connection);
                }

                // One insert per line, each on its own command, with $invoice_id tying the row to
                // the header.
                foreach (var line in document.lines)
                {
                    var lineCmd = connection.CreateCommand();
                    lineCmd.CommandText = DocumentStatement.INVOICE_LINE_INSERT_STATEMENT;
                    lineCmd.Parameters.AddWithValue("$invoice_id", invoiceId);
                    lineCmd.Parameters.AddWithValue("$product_value", GetValidText(line.product_value));
                    lineCmd.Parameters.AddWithValue("$product_name", GetValidText(line.product_name));
                    lineCmd.Parameters.AddWithValue("$product_description", GetValidText(line.product_description));
                    lineCmd.Parameters.AddWithValue("$product_barcode", GetValidText(line.product_barcode));
                    lineCmd.Parameters.AddWithValue("$line_description", GetValidText(line.line_description));
                    lineCmd.Parameters.AddWithValue("$discount", line.discount);
                    lineCmd.Parameters.AddWithValue("$product_price", line.product_price);
                    lineCmd.Parameters.AddWithValue("$product_price_list", line.product_price_list);
                    lineCmd.Parameters.AddWithValue("$tax_rate", line.tax_rate);
                    lineCmd.Parameters.AddWithValue("$quantity", line.quantity);
                    lineCmd.Parameters.AddWithValue("$created", GetNow());

                    lineCmd.ExecuteNonQuery();
                }
                
                // Tax rows follow the same pattern: text through GetValidText, while rate and
                // amounts go in as given.
                foreach (var tax in document.taxes)
                {
                    var taxCmd = connection.CreateCommand();
                    taxCmd.CommandText = DocumentStatement.INVOICE_TAX_INSERT_STATEMENT;
                    taxCmd.Parameters.AddWithValue("$invoice_id", invoiceId);
                    taxCmd.Parameters.AddWithValue("$tax_value", GetValidText(tax.tax_value));
                    taxCmd.Parameters.AddWithValue("$tax_name", GetValidText(tax.tax_name));
                    taxCmd.Parameters.AddWithValue("$tax_rate", tax.tax_rate);
                    taxCmd.Parameters.AddWithValue("$tax_base_amount", tax.tax_base_amount);
                    taxCmd.Parameters.AddWithValue("$tax_amount", tax.tax_amount);
                    taxCmd.Parameters.AddWithValue("$created", GetNow());

                    taxCmd.ExecuteNonQuery();
                }

                // Payment rows keep both amount and converted_amount as supplied; no currency
                // conversion happens here.
                foreach (var payment in document.payments)
                {
                    var paymentCmd = connection.CreateCommand();
                    paymentCmd.CommandText = DocumentStatement.INVOICE_PAYMENT_INSERT_STATEMENT;
                    paymentCmd.Parameters.AddWithValue("$invoice_id", invoiceId);
                    paymentCmd.Parameters.AddWithValue("$reference_no", GetValidText(payment.reference_no));
                    paymentCmd.Parameters.AddWithValue("$payment_date", GetValidText(payment.payment_date));
                    paymentCmd.Parameters.AddWithValue("$description", GetValidText(payment.description));
                    paymentCmd.Parameters.AddWithValue("$currency_code", GetValidText(payment.currency_code));
                    paymentCmd.Parameters.AddWithValue("$tender_type_value", GetValidText(payment.tender_type_value));
                    paymentCmd.Parameters.AddWithValue("$tender_type_name", GetValidText(payment.tender_type_name));
                    paymentCmd.Parameters.AddWithValue("$payment_method_value", GetValidText(payment.payment_method_value));
                    paymentCmd.Parameters.AddWithValue("$payment_method_name", GetValidText(payment.payment_method_name));
                    paymentCmd.Parameters.AddWithValue("$amount", payment.amount);
                    paymentCmd.Parameters.AddWithValue("$converted_amount", payment.converted_amount);
                    paymentCmd.Parameters.AddWithValue("$created", GetNow());

                    paymentCmd.ExecuteNonQuery();
                }
                connection.Close();
            }
            return invoiceId;
        }

        /// <summary>
        /// Stores one printer response and returns its new id, or -1 if the insert affected no
        /// rows.
        /// </summary>
        public int SavePrinterResponse(PrinterResponse response)
        {
            int printerResponseId = -1;
            using (var connection = GetConnection())
            {
                var responseCmd = connection.CreateCommand();
                responseCmd.CommandText = DocumentStatement.PRINTER_RESPONSE_INSERT_STATEMENT;
                responseCmd.Parameters.AddWithValue("$invoice_id", response.GetInvoiceId());

                // The error state is stored as the text flag Y or N rather than as a boolean
                // value.
                if (response.IsError())
                {
                    responseCmd.Parameters.AddWithValue("$is_error", "Y");
                }
                else
                {
                    responseCmd.Parameters.AddWithValue("$is_error", "N");
                }

                responseCmd.Parameters.AddWithValue("$result", GetValidText(response.GetResult()));
                responseCmd.Parameters.AddWithValue("$printer_name", GetValidText(response.GetPrinterName()));
                responseCmd.Parameters.AddWithValue("$last_document_no", GetValidText(response.GetLastDocumentNo()));
                responseCmd.Parameters.AddWithValue("$print_date", GetValidText(response.GetPrintDate()));
                responseCmd.Parameters.AddWithValue("$fiscal_printer_no", GetValidText(response.GetFiscalPrinterNo()));
                responseCmd.Parameters.AddWithValue("$created", GetNow());

                // As in SaveInvoice, the id is read on the same connection immediately after the
                // insert.
                if (responseCmd.ExecuteNonQuery() > 0)
                {
                    printerResponseId = GetLastId(connection);
                }
                connection.Close();
            }

            return printerResponseId;
        }

        /// <summary>
        /// Runs DocumentStatement.GET_LAST_ID on the given open connection and returns its scalar
        /// as an int, or -1 when the scalar is null. The cast to Int64 requires the statement to
        /// yield a 64-bit integer. The narrowing to int is unchecked by default, so only ids within
        /// int range come back unchanged.
        /// </summary>
        private int GetLastId(SqliteConnection connection)
        {
            long lastId = -1;

            var cmd = connection.CreateCommand();
            cmd.CommandText = DocumentStatement.GET_LAST_ID;
            if (cmd.ExecuteScalar() != null)
            {
                lastId = (Int64)cmd.ExecuteScalar();
            }

            return (int)lastId;
        }

        /// <summary>
        /// Runs GET_PRINTED_INVOICE_ID for the uuid and returns true only when the id it yields is
        /// greater than zero. With no matching row the scalar is null, invoiceId stays -1, and the
        /// result is false.
        /// </summary>
        public bool IsPrintedInvoice(string uuid)
        {
            long invoiceId = -1;

            using (var connection = GetConnection())
            {
                var cmd = connection.CreateCommand();
                cmd.CommandText = DocumentStatement.GET_PRINTED_INVOICE_ID;
                cmd.Parameters.AddWithValue("$document_uuid", uuid);
                var result = cmd.ExecuteScalar();
                if (result != null)
                {
                    invoiceId = (Int64)result;
                }
            }

            return invoiceId > 0;
        }

        /// <summary>
        /// Returns a Printer built from the first row that GET_PRINTER yields for the serial
        /// number, or null when there is none. Columns are read by position, so the statement must
        /// return id, name, serial number and firmware version in that order, with the id readable
        /// as Int32.
        /// </summary>
        public Printer GetPrinterFromSerialNo(string serialNo)
        {
            Printer printer = null;
            using (var connection = GetConnection())
            {
                var cmd = connection.CreateCommand();
                cmd.CommandText = DocumentStatement.GET_PRINTER;
                cmd.Parameters.AddWithValue("$serial_no", serialNo);

                var reader = cmd.ExecuteReader();

                if (reader != null && reader.HasRows)
                {
                    // Only the first row is used, and any further rows for the same serial number
                    // are ignored.
                    if (reader.Read())
                    {
                        printer = Printer.GetInstance()
                              .WithPrinterId(reader.GetInt32(0))
                              .WithName(reader.GetString(1))
                              .WithSerialNo(reader.GetString(2))
                              .WithFirmwareVersion(reader.GetString(3));
                    }
                }
            }
            return printer;
        }

        /// <summary>
        /// A positive printer id means update, otherwise insert. The result is that printer id, or
        /// after an insert the new printer_id.
        /// </summary>
        public int SavePrinter(Printer printer)
        {
            int result = -1;
            using (var connection = GetConnection())
            {
                var cmd = connection.CreateCommand();
                // An update needs $printer_id to find its row, while an insert sets $created
                // instead, so the created time is written once and kept on later updates.
                if (printer.GetPrinterId() > 0)
                {
                    cmd.CommandText = DocumentStatement.PRINTER_UPDATE_STATEMENT;
                    cmd.Parameters.AddWithValue("$printer_id", printer.GetPrinterId());
                }
                else
                {
                    cmd.CommandText = DocumentStatement.PRINTER_INSERT_STATEMENT;
                    cmd.Parameters.AddWithValue("$created", GetNow());
                }
                // These three parameters are bound for both the update and the insert statement.
                cmd.Parameters.AddWithValue("$firmware_version", GetValidText(printer.GetFirmwareVersion()));
                cmd.Parameters.AddWithValue("$name", GetValidText(printer.GetName()));
                cmd.Parameters.AddWithValue("$serial_no", GetValidText(printer.GetSerialNo()));

                // If no row is affected, for example an update whose id matches nothing, result
                // stays -1.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    // For an update the existing id is returned as it is; for an insert the new id
                    // is read back with GetLastId on this connection.
                    result = printer.GetPrinterId() > 0 ? (int)printer.GetPrinterId() : GetLastId(connection);
                }
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Opens a new connection to LocalPrinting.db, given as a relative file name, and returns
        /// it already open; the caller owns it and must dispose it. In the connection string's
        /// default mode, Microsoft.Data.Sqlite creates the file if it does not exist.
        /// </summary>
        private SqliteConnection GetConnection()
        {
            var connection = new SqliteConnection("Data Source=LocalPrinting.db");
            connection.Open();

            return connection;
        }

        /// <summary>
        /// Maps null to an empty string so text columns receive "" instead of a null value; any
        /// other string, including an empty one, passes through unchanged.
        /// </summary>
        private string GetValidText(string text)
        {
            string valueToReturn = "";
            if (text != null)
            {
                valueToReturn = text;
            }

            return valueToReturn;
        }

        /// <summary>
        /// Formats the current local time, not UTC, with DocumentStatement.DATABASE_FORMAT for the
        /// created columns.
        /// </summary>
        private string GetNow()
        {
            return DateTime.Now.ToString(DocumentStatement.DATABASE_FORMAT);
        }
    }
    
}
