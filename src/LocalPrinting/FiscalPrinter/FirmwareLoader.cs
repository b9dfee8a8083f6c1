/*
 * Interface with four members: two take a code and a string dictionary and return a string, two
 * return string lists.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LocalPrinting.FiscalPrinter
{
    interface FirmwareLoader
    {
        String getFlagValue(String flagCode, Dictionary<String, String> flagList);

        List<String> getSupportedFlags();

        String getPaymentValue(String PaymentCode, Dictionary<String, String> PaymentList);

        List<String> getPaymentList();
    }
}
