/*
 * Response data returned to the client, extending ServiceResponse with a can-login flag, user and
 * account ids and names, admin and parent flags, and the supplier name and logo URL.
 */
using System;

namespace ObnoRo.Common.Authentication
{
    public class LoginResponse : ServiceResponse
    {
        public Boolean CanLogin { get; set; }
        public String UserId { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String AccountId { get; set; }
        public String AccountName { get; set; }
        public Boolean IsAdmin { get; set; }
        public Boolean IsParent { get; set; }
        public String SupplierName { get; set; }
        public String SupplierLogoUrl { get; set; }
    }
}
