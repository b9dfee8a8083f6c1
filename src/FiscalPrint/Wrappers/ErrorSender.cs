/*
 * A response wrapper that carries one error message under the "error" key.
 */
using System;

namespace FiscalPrint.Wrappers
{
    public class ErrorSender : BaseSender
    {
        public ErrorSender() { }

        public void SetError(String error)
        {
            AddValue("error", error);
        }
    }
}
