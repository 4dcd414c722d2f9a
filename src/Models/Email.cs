/*
 * Minimal record pairing an email address with its Guid id.
 */
using System;

namespace SymeVex.Models
{
    public class Email
    {
        public Guid EmailId { get; set; }
        public string EmailAddress { get; set; }
    }
}
