/*
 * Request posted by DocumentService.CheckDeliveryDate, pairing an account id with the date to
 * check.
 */
using System;

namespace ObnoRo.Common.Documents
{
    public class CheckDeliveryDateRequest : ServiceRequest
    {
        public String AccountId { get; set; }
        public DateTime DeliveryDate { get; set; }
    }
}
