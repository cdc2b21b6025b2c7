/*
 * Body that CustomerService.CleanMoveInAsync posts: the installations, the move-in date as text,
 * one security reason value, the customer role, meter access notes, and product enrollments, each
 * a product type with its enrollment blocks as one string.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class CleanMoveInRequest
    {
        public List<Installation> installations { get; set; }
        public string moveInDate { get; set; }
        public CustomerSecurityReason securityReasons { get; set; }
        public string customerRole { get; set; }
        public string meterAccessNotes { get; set; }
        public List<ProductEnrollment> productEnrollments { get; set; }
    }

    public class ProductEnrollment
    {
        public string productType { get; set; }
        public string enrollmentBlocks { get; set; }
    }
}
