/*
 * Declares plain data classes for invoices, payments, lookups, clients, sites, taxes, asset
 * groups, items, suppliers and settings, plus an alert handler for the SimplySDK. Most records
 * come in pairs: a _View class carries paging fields, a record count and a list, and the matching
 * record class holds the fields of one entry. The classes hold no logic and only carry values
 * between callers, using nullable types where a value may be absent. NoAlerts replaces interactive
 * prompts by writing stop messages to the console and answering Yes to every question.
 */
using System;
using System.Collections.Generic;
#region Invoice Payment
namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// All _View classes share this shape. page_no and page_size are nullable, so an unset page
    /// stays null, while record_count is a plain int that reads 0 when never set.
    /// </summary>
    public class InvoicePayment_View
    {
        /// <summary>
        /// _warning is free text with no checks; nothing in these classes reads or sets it.
        /// </summary>
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<InvoicePayment> payments { get; set; }
    }

    /// <summary>
    /// invoice_id ties a payment to an invoice only by number value; no InvoiceHeader object is
    /// held.
    /// </summary>
    public class InvoicePayment
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public DateTime? date { get; set; }
        public int? invoice_id { get; set; }
        public int? status { get; set; }
        /// <summary>
        /// amount is a double, so decimal values such as 0.1 are not held exactly and sums of
        /// amounts may show small binary rounding.
        /// </summary>
        public double? amount { get; set; }
        public string sage50_reference { get; set; }
    }
    #endregion
    #region Lookup
    public class Lookup_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Lookup> lookups { get; set; }
    }

    /// <summary>
    /// Each valueN string has a matching _bool flag; the flags are plain bool, so they read false
    /// when unset rather than null.
    /// </summary>
    public class Lookup
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public int? lookupid { get; set; }
        public string name { get; set; }
        public string value2 { get; set; }
        public bool value2_bool { get; set; }
        public string value3 { get; set; }
        public bool value3_bool { get; set; }
    }
    #endregion
    #region Client
    public class Area_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Area> clients { get; set; }
    }

    /// <summary>
    /// newclient_delivery_address is null until assigned, so code reading its lines must check it
    /// first.
    /// </summary>
    public class Area
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
        public string accountsid { get; set; }
        public int? toplevel_id { get; set; }
        public string toplevel_name { get; set; }
        public string accountsemailaddress { get; set; }
        public AddressStore newclient_delivery_address { get; set; }
    }

    /// <summary>
    /// Four free-form lines plus a postcode; no line is given a fixed meaning here.
    /// </summary>
    public class AddressStore
    {
        public string line1 { get; set; }
        public string line2 { get; set; }
        public string line3 { get; set; }
        public string line4 { get; set; }
        public string postcode { get; set; }
    }
    #endregion
    #region Site
    public class Site_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Area> clients { get; set; }
    }
    /// <summary>
    /// Two separate address objects sit beside the invoice_address_isdelivery flag; nothing here
    /// keeps the flag and the two addresses consistent.
    /// </summary>
    public class Site
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
        public bool invoice_address_isdelivery { get; set; }
        public bool isinvoicesite { get; set; }
        public string phonenumber { get; set; }
        public bool inactive { get; set; }
        public AddressStore delivery_address { get; set; }
        public AddressStore invoice_address { get; set; }
    }
    #endregion
    #region ClientTax
    public class Tax_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Tax> taxes { get; set; }
    }

    /// <summary>
    /// value is a non-nullable double, so a tax with no value set reads as 0.
    /// </summary>
    public class Tax
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string code { get; set; }
        public double value { get; set; }
    }
    #endregion
    #region AssetGroup
    public class AsssetGroup_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<AssetGroup> assetGroups { get; set; }
    }

    public class AssetGroup
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
        public bool showasitem { get; set; }
        public bool inactive { get; set; }
    }
    #endregion
    #region Invoice
    public class InvoiceDetail_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Item> items { get; set; }
    }

    /// <summary>
    /// Has no _warning field, unlike the record classes. net_amount and tax_amount are stored
    /// values, not derived from qty_order and unit_price: a line with qty 2 and unit price 5 gets
    /// no net of 10 computed here.
    /// </summary>
    public class InvoiceDetail
    {
        public bool isgroupdesc { get; set; }
        public int _itemid { get; set; }
        public string nominal_code { get; set; }
        public string item_code { get; set; }
        public string item_shortdescription { get; set; }
        public string item_longdescription { get; set; }
        public string comment_1 { get; set; }
        public double qty_order { get; set; }
        public double unit_price { get; set; }
        public double net_amount { get; set; }
        public string tax_code { get; set; }
        public double tax_amount { get; set; }
    }

    public class InvoiceHeader_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<InvoiceHeader> invoices { get; set; }
    }

    /// <summary>
    /// Holds the address as five flat strings instead of an AddressStore. The lines list is null
    /// until assigned.
    /// </summary>
    public class InvoiceHeader
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
        public string site_name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string address5 { get; set; }
        public int? client_id { get; set; }
        public string client_name { get; set; }
        public string accountsid { get; set; }
        public bool? inactive { get; set; }
        /// <summary>
        /// The three dates are nullable DateTime values; no time zone kind is set or checked by
        /// this class.
        /// </summary>
        public DateTime? invoice_date { get; set; }
        public DateTime? dateposted { get; set; }
        public DateTime? duedate { get; set; }
        public string thirdpartyinvoicenumber { get; set; }
        public bool? posted { get; set; }
        public string invoicenumber { get; set; }
        public string reference { get; set; }
        public List<InvoiceDetail> lines { get; set; }
        /// <summary>
        /// salesorder_id and purchaseorder_id are kept separately from the nested salesorder and
        /// purchaseorder objects; nothing here makes the ids match the objects' id fields.
        /// </summary>
        public int? salesorder_id { get; set; }
        public string notes_1 { get; set; }
        public int? purchaseorder_id { get; set; }
        public SupplierOrderHeader purchaseorder { get; set; }
        public OrderHead salesorder { get; set; }
    }

    public class OrderHead
    {
        public int? id { get; set; }
        public string po_number { get; set; }
    }

    public class SupplierOrderHeader
    {
        public string _warning { get; set; }
        public int? id { get; set; }
    }
    #endregion
    #region Item
    public class Item_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Item> items { get; set; }
    }

    /// <summary>
    /// baseprice is a decimal, unlike the double amounts elsewhere, so it holds decimal fractions
    /// exactly.
    /// </summary>
    public class Item
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
        public string accountsid { get; set; }
        public string nominalcode { get; set; }
        public string purchasenominalcode { get; set; }
        public decimal baseprice { get; set; }
        public bool doesnotneedconsigning { get; set; }
        public bool isrecurringitem { get; set; }
        /// <summary>
        /// assetgroup_id links to an AssetGroup id by number value only.
        /// </summary>
        public int? assetgroup_id { get; set; }
        public int? sage50uk_department_id { get; set; }
    }

    #endregion
    #region Supplier
    public class Company_View
    {
        public string _warning { get; set; }
        public int? page_no { get; set; }
        public int? page_size { get; set; }
        public int record_count { get; set; }
        public List<Company> suppliers { get; set; }
    }

    public class Company
    {
        public string _warning { get; set; }
        public int? id { get; set; }
        public string name { get; set; }
    }
    #endregion
    #region Control
    /// <summary>
    /// The service desk's settings that invoice posting reads.
    /// </summary>
    public class Control
    {
        public string _warning { get; set; }
        /// <summary>
        /// Both settings are nullable, so an unset value stays null and is distinguishable from 0
        /// or false.
        /// </summary>
        public int? sage50ukinvoicetype { get; set; }
        public bool? usehaloinvoiceidforaccounts { get; set; }
    }
    #endregion
    #region Details
    /// <summary>
    /// Two plain strings; no format check is done on either.
    /// </summary>
    public class AuthInfo
    {
        public string auth_url { get; set; }
        public string tenant_id { get; set; }
    }
    #endregion

    /// <summary>
    /// Alert handler for the SimplySDK that answers every prompt without user input.
    /// </summary>
    public class NoAlerts : SimplySDK.Support.SDKAlert
    {
        /// <summary>
        /// Writes the message text to the console and returns false in every case.
        /// </summary>
        public override bool StopAlertNotShow(Simply.Domain.Utility.SimplyMessage message)
        {
            Console.WriteLine(message.Message);
            return false;
        }

        /// <summary>
        /// Returns Yes whatever the message says; the message is not printed, so accepted questions
        /// leave no console trace.
        /// </summary>
        public override Simply.Domain.Utility.AlertResult AskAlert(Simply.Domain.Utility.SimplyMessage message)
        {
            return Simply.Domain.Utility.AlertResult.Yes;
        }
    }
}
