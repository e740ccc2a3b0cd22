/*
 * Declares managed views of COM interfaces so .NET code can drive an external COM component
 * through a session manager. CreateMsgSetRequest yields a request batch, which the Append...Rq
 * methods fill with typed request objects; DoRequests sends the batch and returns a response, read
 * through ResponseList or ToXMLString. Item results come back as an IORItemRetList of IORItemRet
 * entries, each offering several typed item views. Leaf values sit in small wrapper interfaces
 * with SetValue and GetValue. No member has a managed body: the runtime forwards each call to the
 * COM object, matched by each interface's Guid and each member's DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QBFC6Lib
{
	#pragma warning disable 108  // Disable "memberName hides inherited member; use the new keyword if hiding was intended" warnings
	

	#region Interfaces


	/// <summary>
	/// Inventory items expose SalesDesc, SalesPrice and PurchaseCost directly, while the service
	/// and non-inventory interfaces below reach their pricing through ORSalesPurchase. With
	/// ComImport and this Guid, the runtime supplies the implementation from the COM object, so the
	/// Guid must stay exactly as it is for a cast to this interface to succeed.
	/// </summary>
	[ComImport()]
	[Guid("26C65586-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemInventoryRet : IQBBase
	{
		/// <summary>
		/// A property and its getter carry the same DispId. FullName is 9 on these item return
		/// interfaces but 5 on IQBBaseRef, so ids can't be copied from one interface to another.
		/// </summary>
		[DispId(9)]
		IQBStringType FullName
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(15)]
		IQBStringType SalesDesc
		{
			[DispId(15)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// Returns a price wrapper rather than a number; the double is read with
		/// IQBPriceType.GetValue.
		/// </summary>
		[DispId(16)]
		IQBPriceType SalesPrice
		{
			[DispId(16)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// PurchaseCost uses the same IQBPriceType wrapper as SalesPrice, so both are read as
		/// doubles in the same way.
		/// </summary>
		[DispId(19)]
		IQBPriceType PurchaseCost
		{
			[DispId(19)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Non-inventory items keep their pricing behind ORSalesPurchase, which offers SalesOrPurchase
	/// and SalesAndPurchase as two separate views.
	/// </summary>
	[ComImport()]
	[Guid("26C65664-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemNonInventoryRet : IQBBase
	{
		[DispId(9)]
		IQBStringType FullName
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(15)]
		IORSalesPurchase ORSalesPurchase
		{
			[DispId(15)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Sales tax group returns declare only Name; unlike IItemSalesTaxRet, no TaxRate is available
	/// here.
	/// </summary>
	[ComImport()]
	[Guid("26C65682-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemSalesTaxGroupRet : IQBBase
	{
		[DispId(8)]
		IQBStringType Name
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	[ComImport()]
	[Guid("26C65680-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemSalesTaxRet : IQBBase
	{
		[DispId(8)]
		IQBStringType Name
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// TaxRate comes through IQBPercentType, which declares GetValue but no SetValue, so the
		/// rate can only be read through this declaration.
		/// </summary>
		[DispId(12)]
		IQBPercentType TaxRate
		{
			[DispId(12)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// AppendItemServiceAddRq returns this interface. The caller fills Name with
	/// IQBStringType.SetValue and the pricing through ORSalesPurchase. Name has DispId 4 here but 8
	/// on the sales tax return interfaces.
	/// </summary>
	[ComImport()]
	[Guid("26C65514-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemServiceAdd : IQBBase
	{
		[DispId(4)]
		IQBStringType Name
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(9)]
		IORSalesPurchase ORSalesPurchase
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Service item results, reached through IORItemRet.ItemServiceRet, read FullName and pricing
	/// in the same way as IItemNonInventoryRet, with the same DispIds 9 and 15.
	/// </summary>
	[ComImport()]
	[Guid("26C65776-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IItemServiceRet : IQBBase
	{
		[DispId(9)]
		IQBStringType FullName
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(15)]
		IORSalesPurchase ORSalesPurchase
		{
			[DispId(15)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Holds one batch of requests. Each Append...Rq method returns a typed request object for the
	/// caller to fill before the batch is handed to IQBSessionManager.DoRequests.
	/// </summary>
	[ComImport()]
	[Guid("F4F6279A-4A04-4CB6-8921-116ED2680474")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IMsgSetRequest
	{
		[DispId(1)]
		IAttributesRqSet Attributes
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void ClearRequests();

		/// <summary>
		/// errorMsg is marked Out, so nothing is marshaled in; the BSTR filled by the COM object is
		/// converted to a managed string. The bool return uses default COM bool marshaling.
		/// </summary>
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool Verify([MarshalAs(UnmanagedType.BStr), Out()]out string errorMsg);

		/// <summary>
		/// These DispIds are sparse (61, 65, 69, 110 and so on) and must equal the COM object's
		/// dispatch ids. A new Append method needs its exact id, not the next free number.
		/// </summary>
		[DispId(61)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IInvoiceAdd AppendInvoiceAddRq();

		[DispId(65)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemServiceAdd AppendItemServiceAddRq();

		[DispId(69)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IAccountQuery AppendAccountQueryRq();

		[DispId(110)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerQuery AppendCustomerQueryRq();

		[DispId(142)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ISalesTaxCodeQuery AppendSalesTaxCodeQueryRq();

		[DispId(162)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ICustomerAdd AppendCustomerAddRq();

		/// <summary>
		/// AppendItemQueryRq returns IItemQuery; its results come back in the response as item
		/// entries readable through IORItemRetList.
		/// </summary>
		[DispId(177)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemQuery AppendItemQueryRq();

		[DispId(195)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IItemInventoryAdd AppendItemInventoryAddRq();
	}	

	/// <summary>
	/// The object DoRequests returns; it can be read as structured results through ResponseList or
	/// as one XML string.
	/// </summary>
	[ComImport()]
	[Guid("5CB57C4A-D5FE-4449-A5EA-D40B1DD5A3F5")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IMsgSetResponse
	{
		[DispId(2)]
		IResponseList ResponseList
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// The result comes back as a BSTR converted to a managed string holding the whole response
		/// as XML text.
		/// </summary>
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		string ToXMLString();
	}	

	/// <summary>
	/// Wraps a single invoice line. The line's fields are reached through InvoiceLineAdd.
	/// </summary>
	[ComImport()]
	[Guid("26C65166-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORInvoiceLineAdd : IQBBase
	{
		[DispId(4)]
		IInvoiceLineAdd InvoiceLineAdd
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Append adds an entry and returns its IORInvoiceLineAdd. A line is filled by calling Append
	/// and then reading InvoiceLineAdd from the result.
	/// </summary>
	[ComImport()]
	[Guid("26C65880-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORInvoiceLineAddList : IQBBase
	{
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IORInvoiceLineAdd Append();
	}	

	/// <summary>
	/// Exposes five typed item views (service, non-inventory, inventory, sales tax, sales tax
	/// group) plus ortype, which returns an ENORItemRet value.
	/// </summary>
	[ComImport()]
	[Guid("26C65399-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORItemRet : IQBBase
	{
		[DispId(4)]
		IItemServiceRet ItemServiceRet
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(5)]
		IItemNonInventoryRet ItemNonInventoryRet
		{
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(7)]
		IItemInventoryRet ItemInventoryRet
		{
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(13)]
		IItemSalesTaxRet ItemSalesTaxRet
		{
			[DispId(13)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(14)]
		IItemSalesTaxGroupRet ItemSalesTaxGroupRet
		{
			[DispId(14)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// The getter has no MarshalAs because an enum is marshaled by value as its underlying
		/// integer.
		/// </summary>
		[DispId(16)]
		ENORItemRet ortype
		{
			[DispId(16)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Count and GetAt together let a caller walk the entries. The index goes to the COM object
	/// unchanged, so the valid range is decided there.
	/// </summary>
	[ComImport()]
	[Guid("26C65939-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORItemRetList : IQBBase
	{
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IORItemRet GetAt(int index);

		[DispId(5)]
		int Count
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Price is an IQBPriceType wrapper, read and set through its GetValue and SetValue.
	/// </summary>
	[ComImport()]
	[Guid("26C65145-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORPrice : IQBBase
	{
		[DispId(4)]
		IQBPriceType Price
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// The two properties give separate views of the same pricing data: SalesOrPurchase and
	/// SalesAndPurchase.
	/// </summary>
	[ComImport()]
	[Guid("26C65144-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IORSalesPurchase : IQBBase
	{
		[DispId(4)]
		ISalesOrPurchase SalesOrPurchase
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(5)]
		ISalesAndPurchase SalesAndPurchase
		{
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Amount is written as a double, so SetValue(19.99) sends the nearest binary double, not an
	/// exact decimal 19.99. No GetValue is declared here.
	/// </summary>
	[ComImport()]
	[Guid("91430B6D-B017-4BC9-B7DF-DE3835FD8AA4")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBAmountType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue(double val);

	}	

	/// <summary>
	/// Refers to another record by ListID, an IQBIDType read as a string, and by FullName. The two
	/// share DispIds 4 and 5 on this interface.
	/// </summary>
	[ComImport()]
	[Guid("CA8456B2-C5D1-45F7-BE4F-24B5DA489B1E")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBBaseRef : IQBBase
	{
		[DispId(4)]
		IQBIDType ListID
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(5)]
		IQBStringType FullName
		{
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}	

	/// <summary>
	/// Across these property types, DispId 5 is always SetValue and DispId 6 is always GetValue; a
	/// new accessor should keep that pairing.
	/// </summary>
	[ComImport()]
	[Guid("C626AA71-F62D-4BAA-9979-E1FF44CCE2A8")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBBoolType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue(bool val);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool GetValue();
	}	

	/// <summary>
	/// System.DateTime is marshaled as a COM DATE, so any time of day on the value travels along
	/// with the date.
	/// </summary>
	[ComImport()]
	[Guid("0CBD7C43-EF60-46F1-B2F9-D4D04A36B75D")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBDateType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue(System.DateTime val);
	}	

	/// <summary>
	/// Read-only here; GetValue returns an ENAccountType enum, marshaled by value as its underlying
	/// integer.
	/// </summary>
	[ComImport()]
	[Guid("26C65108-B559-4231-8EF8-20106712DEDA")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBENAccountTypeType : IBasicPropertyType
	{
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		ENAccountType GetValue();
	}	

	/// <summary>
	/// Ids are read as BSTRs converted to managed strings; no SetValue is declared.
	/// </summary>
	[ComImport()]
	[Guid("A627C26C-8C8F-451A-BF39-8D96D41EBEBF")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBIDType : IBasicPropertyType
	{
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		string GetValue();
	}	

	/// <summary>
	/// Only GetValue is declared; it returns a 32-bit int.
	/// </summary>
	[ComImport()]
	[Guid("2DB2D93C-D7CE-46A5-BA15-68DE8E93443D")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBIntType : IBasicPropertyType
	{
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		int GetValue();
	}	

	[ComImport()]
	[Guid("469DA827-2112-490E-B9A1-6538D9089EA9")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBPercentType : IBasicPropertyType
	{
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		double GetValue();
	}	

	[ComImport()]
	[Guid("86F63BA9-DBF0-41BE-8414-1FEAFD054FB6")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBPriceType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue(double val);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		double GetValue();
	}	

	/// <summary>
	/// Quantities are set as doubles and carry the same binary rounding as amounts. No GetValue is
	/// declared.
	/// </summary>
	[ComImport()]
	[Guid("7F3F729D-B0F9-4E2F-944C-883BCCFA6251")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBQuanType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue(double val);
	}

	/// <summary>
	/// Both creating a batch (CreateMsgSetRequest) and sending it (DoRequests) go through this
	/// manager object. OpenConnection/CloseConnection and BeginSession/EndSession are declared as
	/// pairs.
	/// </summary>
	[ComImport()]
	[Guid("1C61F488-DDD2-4652-89E3-B0DD7947C01E")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBSessionManager
	{
		/// <summary>
		/// AppID and AppName are passed to the COM object as BSTRs.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OpenConnection(
			[MarshalAs(UnmanagedType.BStr)]string AppID, 
			[MarshalAs(UnmanagedType.BStr)]string AppName);

		/// <summary>
		/// qbFile goes across as a BSTR, and openMode as an ENOpenMode passed by value.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void BeginSession(
			[MarshalAs(UnmanagedType.BStr)]string qbFile,
			ENOpenMode openMode);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void EndSession();

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CloseConnection();

		/// <summary>
		/// Country goes as a BSTR. Both version numbers are 16-bit shorts, so a value such as 13
		/// fits directly, while anything above 32767 can't be passed.
		/// </summary>
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IMsgSetRequest CreateMsgSetRequest(
			[MarshalAs(UnmanagedType.BStr)]string Country,
			short qbXMLMajorVersion,
			short qbXMLMinorVersion);


		/// <summary>
		/// The request goes across as a COM interface pointer, and the returned IMsgSetResponse
		/// holds the results for that batch.
		/// </summary>
		[DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		IMsgSetResponse DoRequests(
			[MarshalAs(UnmanagedType.Interface)]IMsgSetRequest request);
	}

	/// <summary>
	/// Strings cross as BSTRs in both directions: SetValue converts from a managed string, and
	/// GetValue converts back to one.
	/// </summary>
	[ComImport()]
	[Guid("1394F3F7-9735-4A48-8103-25EE20B9BB4E")]
	[CLSCompliant(false)]
	[TypeLibType((short)0x1040)]
	[ComVisible(true)]
	public interface IQBStringType : IBasicPropertyType
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetValue([MarshalAs(UnmanagedType.BStr)]string val);

		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		string GetValue();
	}



	#endregion    
}
