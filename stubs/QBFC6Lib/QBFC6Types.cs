// Stand-in for the QBFC types (QuickBooks' COM library) that QBFC6Lib.cs names but does not hold.
// They are declared without members, because nothing calls one; they let QBFC6Lib build here.
namespace QBFC6Lib
{
	public interface IQBBase { }
	public interface IBasicPropertyType { }
	public interface IAttributesRqSet { }
	public interface IInvoiceAdd { }
	public interface IAccountQuery { }
	public interface ICustomerQuery { }
	public interface ISalesTaxCodeQuery { }
	public interface ICustomerAdd { }
	public interface IItemQuery { }
	public interface IItemInventoryAdd { }
	public interface IResponseList { }
	public interface IInvoiceLineAdd { }
	public interface ISalesOrPurchase { }
	public interface ISalesAndPurchase { }
	public enum ENORItemRet { }
	public enum ENAccountType { }
	public enum ENOpenMode { }
}
