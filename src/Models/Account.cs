/*
 * Holds one account as plain data: links to a parent and child accounts that form a hierarchy,
 * counts, related records and chart and billing settings. It has no behavior, and every list and
 * reference property stays null until it is assigned, so check it before use.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Account
    {
        //	accountId	guid
        public String AccountId { get; set; }
        //accountName	string
        public String AccountName { get; set; }
        //	normalizedAccountName	string
        public String NormalizedAccountName { get; set; }
        //	parentId	guid
        public Account Parent { get; set; }
        //	children	[array of Account ids]
        public List<Account> Children { get; set; }
        //	createdDttm	datetime
        public DateTime CreatedDttm { get; set; }
        //navNumber	string
        public String NavNumber { get; set; }
        //userCount	integer
        public Int32 UserCount { get; set; }
        //siteCount	integer
        public Int32 SiteCount { get; set; }
        //subscriptionCount	integer
        public Int32 SubscriptionCount { get; set; }

        //alertCount	integer
        public Int32 AlertCount { get; set; }

        /// <summary>
        /// A single address object, null until assigned.
        /// </summary>
        public Address Address { get; set; }

        public List<Adfi> Adfis { get; set; }

        public List<Budget> Budgets { get; set; }

        public List<Livestock> Livestocks { get; set; }

        public List<Material> Materials { get; set; }

        public List<Subscription> Subscriptions { get; set; }

        public List<Site> Sites { get; set; }

        public List<User> Users { get; set; }

        public List<Vendor> Vendors { get; set; }

        /// <summary>
        /// A plain integer; this class sets no unit or range for it.
        /// </summary>
        public int VesselInactivityPeriod { get; set; }

        /// <summary>
        /// A free string; no allowed values are checked here.
        /// </summary>
        public string ConsumptionCalculationType { get; set; }

        public bool TempProbeAndLevelOnSameChart { get; set; }

        /// <summary>
        /// Like ConsumptionCalculationType, a free string with no validation.
        /// </summary>
        public string DefaultChartPeriod { get; set; }

        public bool ShowProjectionOnChart { get; set; }

        /// <summary>
        /// BillParentAccount and AccessToChildBilling are independent flags, and nothing here ties
        /// them to Parent or Children.
        /// </summary>
        public bool BillParentAccount { get; set; }

        public bool AccessToChildBilling { get; set; }
    }
}
