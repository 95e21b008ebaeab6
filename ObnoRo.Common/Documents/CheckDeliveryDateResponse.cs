/*
 * Reply to the delivery date check, with an integer status and a message.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class CheckDeliveryDateResponse : ServiceResponse
    {
        public Int32 Status { get; set; }
        public String Message { get; set; }
    }
}
