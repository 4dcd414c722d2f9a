using System;

namespace SymeVex.Models
{
    /// <summary>
    /// The field comments list decimal columns, but amounts here are double, which cannot hold
    /// every decimal exactly, e.g. 0.1. SubscriptionId is a string.
    /// </summary>
    public class Payment
    {
       //paymentId  guid
        public Guid PaymentId { get; set; }

        //paymentDttm  date
        public DateTime PaymentDttm { get; set; }

        //totalAmt  decimal(12,2)
        public double TotalAmount { get; set; }

        //paypalReference  nvarchar(255)
        public String PaypalReference { get; set; }

        //subscriptionId  guid
        public String SubscriptionId { get; set; }

        //subscription Subscription
        public Subscription Subscription { get; set; }

        //value  decimal(30,23)
        public double Value { get; set; }

        //description  nvarchar(255)
        public String Description { get; set; }
    }
}
