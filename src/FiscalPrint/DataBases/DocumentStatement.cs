/*
 * Holds the SQL text for a local SQLite store of fiscal documents: an Invoice header with its
 * lines, taxes and payments, the replies a device gave for it, and the known printers.
 * DatabaseManager runs the create statements at start-up, binds each insert's $parameters by name,
 * and reads a new row's id with GET_LAST_ID on the same connection right after the insert. The
 * child tables and PrinterResponse refer to a header only through a copied invoice_id value. That
 * is why the header has to be written, and its id read, before any of its rows. The printed check
 * uses the same link: it finds headers by document_uuid and keeps only those with a successful
 * reply.
 */
namespace FiscalPrint.DataBases
{
    /// <summary>
    /// SQL text and the timestamp format used by DatabaseManager. The $names here must match the
    /// parameter names DatabaseManager adds, one for one.
    /// </summary>
    public class DocumentStatement
    {
        /// <summary>
        /// Only document_uuid is NOT NULL, and it has no UNIQUE constraint, so the same uuid can be
        /// stored many times. The printed check looks at every row with that uuid.
        /// </summary>
        public const string INVOICE_CREATE_STATEMENT
            = "CREATE TABLE IF NOT EXISTS Invoice (invoice_id INTEGER PRIMARY KEY AUTOINCREMENT, "
            + "document_uuid TEXT NOT NULL, "
            + "document_type TEXT, "
            + "reversal_document_no TEXT, "
            + "reversal_fiscal_printer_no TEXT, "
            + "reversal_document_date TEXT, "
            + "document_no TEXT, "
            + "document_date TEXT, "
            + "address_1 TEXT, "
            + "address_2 TEXT, "
            + "address_3 TEXT, "
            + "address_4 TEXT, "
            + "business_partner_name TEXT, "
            + "business_partner_tax_id TEXT, "
            + "business_partner_duns TEXT, "
            + "city_name TEXT, "
            + "country_name TEXT, "
            + "region_name TEXT, "
            + "description TEXT, "
            + "document_note TEXT, "
            + "po_reference_no TEXT, "
            + "so_reference_no TEXT, "
            + "sales_representative_value TEXT, "
            + "sales_representative_name TEXT, "
            + "sales_region_value TEXT, "
            + "sales_region_name TEXT, "
            + "payment_term TEXT, "
            + "document_type_name TEXT, "
            + "delivery_address TEXT, "
            + "delivery_phone TEXT, "
            + "warehouse_name TEXT, "
            + "amount_in_words TEXT, "
            + "total_lines TEXT, "
            + "grand_total TEXT, "
            + "pos_name TEXT, "
            + "discount_printed TEXT, "
            + "products_quantities INTEGER, "
            + "created TEXT)";

        /// <summary>
        /// The column list and the VALUES list are paired by position, not by name. A new column
        /// must go into both lists at the same place, into INVOICE_CREATE_STATEMENT, and into an
        /// AddWithValue call in SaveInvoice. invoice_id is left out so AUTOINCREMENT assigns it,
        /// and GET_LAST_ID returns that value just after this runs. For example, if the largest id
        /// ever used is 41, the next header gets 42. An id from a deleted row is not handed out
        /// again.
        /// </summary>
        public const string INVOICE_INSERT_STATEMENT
            = "INSERT INTO Invoice " +
        "(document_uuid, document_type, reversal_document_no, " +
        "reversal_fiscal_printer_no, reversal_document_date, document_no," +
        " document_date, address_1, address_2, address_3, address_4," +
        " business_partner_name, business_partner_tax_id, business_partner_duns," +
        " city_name, country_name, region_name, description, document_note," +
        " po_reference_no, so_reference_no, sales_representative_value," +
        " sales_representative_name, sales_region_value, sales_region_name," +
        " payment_term, document_type_name, delivery_address, delivery_phone," +
        " warehouse_name, amount_in_words, total_lines, grand_total," +
        " pos_name, discount_printed, products_quantities, created) " +
        "VALUES ($document_uuid, $document_type, $reversal_document_no," +
        " $reversal_fiscal_printer_no, $reversal_document_date," +
        " $document_no, $document_date, $address_1, $address_2, $address_3," +
        " $address_4, $business_partner_name, $business_partner_tax_id," +
        " $business_partner_duns, $city_name, $country_name, $region_name," +
        " $description, $document_note, $po_reference_no, $so_reference_no," +
        " $sales_representative_value, $sales_representative_name," +
        " $sales_region_value, $sales_region_name, $payment_term, $document_type_name," +
        " $delivery_address, $delivery_phone, $warehouse_name, $amount_in_words," +
        " $total_lines, $grand_total, $pos_name, $discount_printed, $products_quantities, $created)";

        /// <summary>
        /// invoice_id is a plain INTEGER, not a declared foreign key. SQLite does not keep it in
        /// step with the Invoice rows.
        /// </summary>
        public const string INVOICE_LINE_CREATE_STATEMENT
            = "CREATE TABLE IF NOT EXISTS InvoiceLine (invoice_line_id INTEGER PRIMARY KEY AUTOINCREMENT, invoice_id INTEGER, " +
            "product_value TEXT, " +
            "product_name TEXT, " +
            "product_description TEXT, " +
            "product_barcode TEXT, " +
            "line_description TEXT, " +
            "discount REAL, " +
            "product_price REAL, " +
            "product_price_list REAL, " +
            "tax_rate REAL, " +
            "quantity REAL, " +
            "created TEXT)";

        /// <summary>
        /// SaveInvoice runs this once for each entry in document.lines. $invoice_id is the value
        /// SaveInvoice got back for the header, or -1 when the header insert reported no row.
        /// Price, discount, tax rate and quantity go into REAL columns. Nothing here ties quantity
        /// times price to the header's total_lines or grand_total. Each value is stored as it was
        /// passed.
        /// </summary>
        public const string INVOICE_LINE_INSERT_STATEMENT
            = "INSERT INTO InvoiceLine " +
            "(invoice_id, " +
            "product_value, " +
            "product_name, " +
            "product_description, " +
            "product_barcode, " +
            "line_description, " +
            "discount, " +
            "product_price, " +
            "product_price_list, " +
            "tax_rate, " +
            "quantity, created) " +
            "VALUES " +
            "($invoice_id, " +
            "$product_value, " +
            "$product_name, " +
            "$product_description, " +
            "$product_barcode, " +
            "$line_description, " +
            "$discount, " +
            "$product_price, " +
            "$product_price_list, " +
            "$tax_rate, " +
            "$quantity, $created)";

        /// <summary>
        /// Like InvoiceLine, this links to Invoice only by value, with no constraint.
        /// </summary>
        public const string INVOICE_TAX_CREATE_STATEMENT
            = "CREATE TABLE IF NOT EXISTS InvoiceTax (invoice_tax_id INTEGER PRIMARY KEY AUTOINCREMENT, invoice_id INTEGER, " +
            "tax_value TEXT, " +
            "tax_name TEXT, " +
            "tax_rate REAL, " +
            "tax_base_amount REAL, " +
            "tax_amount REAL, " +
            "created TEXT)";

        /// <summary>
        /// This runs once for each entry in document.taxes and uses the same $invoice_id as that
        /// document's lines. The statement does not check tax_amount against tax_base_amount and
        /// tax_rate, and it does not check these rows against the lines. A document with no taxes
        /// simply has no rows in this table.
        /// </summary>
        public const string INVOICE_TAX_INSERT_STATEMENT
            = "INSERT INTO InvoiceTax " +
            "(invoice_id, " +
            "tax_value, " +
            "tax_name, " +
            "tax_rate, " +
            "tax_base_amount, " +
            "tax_amount, " +
            "created) " +
            "VALUES " +
            "($invoice_id, " +
            "$tax_value, " +
            "$tax_name, " +
            "$tax_rate, " +
            "$tax_base_amount, " +
            "$tax_amount, " +
            "$created)";

        /// <summary>
        /// The key here is named payment_id, not invoice_payment_id like the other child tables, so
        /// queries against this table must use that name. amount and converted_amount are separate
        /// REAL columns next to currency_code. The conversion between them is not done here, so
        /// both values are stored as given.
        /// </summary>
        public const string INVOICE_PAYMENT_CREATE_STATEMENT =
            "CREATE TABLE IF NOT EXISTS InvoicePayment (payment_id INTEGER PRIMARY KEY AUTOINCREMENT, invoice_id INTEGER, " +
            "reference_no TEXT, " +
            "payment_date TEXT, " +
            "description TEXT, " +
            "currency_code TEXT, " +
            "tender_type_value TEXT, " +
            "tender_type_name TEXT, " +
            "payment_method_value TEXT, " +
            "payment_method_name TEXT, " +
            "amount REAL, " +
            "converted_amount REAL, " +
            "created TEXT)";

        /// <summary>
        /// This is bound once for each payment, with the same positional pairing as the other
        /// inserts. It has twelve columns and twelve $names. payment_date is stored as the caller's
        /// text, while created is the local time from GetNow in DATABASE_FORMAT. The two can
        /// therefore have different formats.
        /// </summary>
        public const string INVOICE_PAYMENT_INSERT_STATEMENT =
            "INSERT INTO InvoicePayment " +
            "(invoice_id, " +
            "reference_no, " +
            "payment_date, " +
            "description, " +
            "currency_code, " +
            "tender_type_value, " +
            "tender_type_name, " +
            "payment_method_value, " +
            "payment_method_name, " +
            "amount, " +
            "converted_amount, " +
            "created) " +
            "VALUES " +
            "($invoice_id, " +
            "$reference_no, " +
            "$payment_date, " +
            "$description, " +
            "$currency_code, " +
            "$tender_type_value, " +
            "$tender_type_name, " +
            "$payment_method_value, " +
            "$payment_method_name, " +
            "$amount, " +
            "$converted_amount, " +
            "$created)";

        /// <summary>
        /// is_sent_to_server, send_date and updated are not in the insert below, so they start as
        /// NULL. Only PRINTER_RESPONSE_UPDATE_STATEMENT sets the first two.
        /// </summary>
        public const string PRINTER_RESPONSE_CREATE_STATEMENT =
            "CREATE TABLE IF NOT EXISTS PrinterResponse (printer_response_id INTEGER PRIMARY KEY AUTOINCREMENT, invoice_id INTEGER, " +
            "is_error TEXT, " +
            "result TEXT, " +
            "printer_name TEXT, " +
            "last_document_no TEXT, " +
            "fiscal_printer_no TEXT, " +
            "print_date TEXT, " +
            "is_sent_to_server TEXT, " +
            "send_date TEXT, " +
            "created TEXT, " +
            "updated TEXT)";

        /// <summary>
        /// Eight columns are written. is_error gets the 'Y' or 'N' chosen in SavePrinterResponse.
        /// $invoice_id comes from the reply object itself and is not checked against Invoice. A
        /// reply that names an id with no header is still stored, but GET_PRINTED_INVOICE_ID can
        /// never match it.
        /// </summary>
        public const string PRINTER_RESPONSE_INSERT_STATEMENT =
            "INSERT INTO PrinterResponse " +
            "(invoice_id, " +
            "is_error, " +
            "result, " +
            "printer_name, " +
            "last_document_no, " +
            "fiscal_printer_no, " +
            "print_date, created) " +
            "VALUES " +
            "($invoice_id, " +
            "$is_error, " +
            "$result, " +
            "$printer_name, " +
            "$last_document_no, " +
            "$fiscal_printer_no, " +
            "$print_date, $created)";

        /// <summary>
        /// serial_no is not UNIQUE, so GET_PRINTER can match more than one row.
        /// </summary>
        public const string PRINTER_CREATE_STATEMENT =
            "CREATE TABLE IF NOT EXISTS Printer (printer_id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, serial_no TEXT, firmware_version TEXT, created TEXT)";

        /// <summary>
        /// printer_id is left to AUTOINCREMENT, and SavePrinter reads it back through GET_LAST_ID.
        /// SavePrinter chooses this statement whenever the printer id it was given is not positive.
        /// Saving a printer whose serial_no is already stored therefore adds a second row, and
        /// GET_PRINTER then uses whichever matching row it reads first.
        /// </summary>
        public const string PRINTER_INSERT_STATEMENT =
            "INSERT INTO Printer (name, serial_no, firmware_version, created) VALUES ($name, $serial_no, $firmware_version, $created)";

        /// <summary>
        /// Overwrites all three columns and leaves printer_id and created untouched.
        /// </summary>
        public const string PRINTER_UPDATE_STATEMENT =
            "UPDATE Printer SET firmware_version = $firmware_version, name = $name, serial_no = $serial_no WHERE printer_id = $printer_id";

        /// <summary>
        /// printer_response_id is the primary key, so this changes at most one row. An id that does
        /// not exist changes nothing, and the command still succeeds with zero rows affected. The
        /// updated column is not set here, so it stays NULL after this runs.
        /// </summary>
        public const string PRINTER_RESPONSE_UPDATE_STATEMENT =
            "UPDATE PrinterResponse SET is_sent_to_server = $is_sent_to_server, send_date = $send_date WHERE printer_response_id = $printer_response_id";

        /// <summary>
        /// The column order here is the order DatabaseManager reads by index (0 to 3).
        /// </summary>
        public const string GET_PRINTER =
            "SELECT p.printer_id, p.name, p.serial_no, p.firmware_version FROM Printer p WHERE p.serial_no = $serial_no";

        /// <summary>
        /// Gives the rowid of the latest successful INSERT on the same connection.
        /// </summary>
        public const string GET_LAST_ID =
            "SELECT last_insert_rowid()";

        /// <summary>
        /// Matches an invoice only when some reply for it stored is_error exactly 'N'.
        /// </summary>
        public const string GET_PRINTED_INVOICE_ID =
            "SELECT i.invoice_id FROM Invoice i WHERE i.document_uuid = $document_uuid" +
                " AND EXISTS(SELECT 1 FROM PrinterResponse pr WHERE pr.invoice_id = i.invoice_id AND pr.is_error = 'N')";

        /// <summary>
        /// Fixed width, 24-hour, most significant field first, so these strings sort in time order.
        /// </summary>
        public const string DATABASE_FORMAT = "yyyy-MM-dd HH:mm:ss";
    }
}
