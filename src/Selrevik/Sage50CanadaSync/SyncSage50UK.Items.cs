/*
 * Reconciles the items held on the platform reached through HaloClient with Sage stock records,
 * inside one method driven by three flags. It loads nominal codes and tax rates, fetches the
 * platform item list, then makes up to two passes over a Sage StockRecord cursor. The first pass
 * walks the platform items and scans every stock record for a match by accounts id or name, adding
 * missing stock records when exporting. The second pass walks the stock records and looks each one
 * up in the platform list, creating or updating platform items when importing. Both passes share
 * the onRecord field as the cursor's position flag and rewind with MoveFirst between uses, and
 * results go to the application log and the itemLog text box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SageDataObject340;

namespace Selrevik.Sage50CanadaSync
{
    public partial class SyncSage50UK : Form
    {
        /// <summary>
        /// The flags are tested in the order import, export, all, and the header written to itemLog
        /// follows that order. With import set only the second pass runs and writes to the
        /// platform. With export set and import clear only the first pass runs and may add stock
        /// records. With neither set both passes run and mostly only report, though the first pass
        /// can still back-fill an accounts id on a name match and save it.
        /// </summary>
        public async System.Threading.Tasks.Task checkItems(bool all, bool export, bool import)
        {

            // Both lookups are awaited before the item list is fetched, so they are loaded before
            // either pass starts.
            await getNominals();
            await getTaxRates();

            // Each branch below assigns itemlist, so it is always set before the passes use it.
            Item_View itemlist;
            if (import)
            {
                Utility.WriteLog("Importing items from Sage to SelrevikPSA");
                itemlist = await new HaloClient(Utility.haloInstance).GetItems(0L, false);
                itemLog.AppendText("Importing items from Sage to SelrevikPSA:\r\n");
            }
            else if (export)
            {
                Utility.WriteLog("Exporting items from SelrevikPSA to Sage");
                itemlist = await new HaloClient(Utility.haloInstance).GetItems(0L, false);
                itemLog.AppendText("Exporting items from SelrevikPSA to Sage:\r\n");
            }
            else if (all)
            {
                Utility.WriteLog("Checking that all items records in SelrevikPSA exist in Sage");
                itemlist = await new HaloClient(Utility.haloInstance).GetItems(0L, false);
                itemLog.AppendText("The following item records exist in SelrevikPSA but do not match a Customer record in Sage:\r\n");
            }
            else
            {
                Utility.WriteLog("Checking that all items records with an invoice exist in SelrevikPSA exist in Sage");
                itemlist = await new HaloClient(Utility.haloInstance).GetItems(0L, false);
                itemLog.AppendText("The following item records have invoices in SelrevikPSA but do not match a Customer record in Sage:\r\n");
            }

            // One StockRecord object is the cursor for both passes and for records added by
            // export, so its position must be reset with MoveFirst whenever a scan finishes or
            // fails.
            StockRecord oStockRecord = sageWorkSpace.CreateObject("StockRecord");
            // The passes are gated on the stock records, not on the categories. With no stock
            // records only an import, which has nothing to read, is skipped.
            onRecord = oStockRecord.MoveFirst();
            // The category object is repositioned with Read for each stock record, so this first
            // MoveFirst only gives it a starting position.
            StockCategory oStockCategory = sageWorkSpace.CreateObject("StockCategory");
            oStockCategory.MoveFirst();
            try
            {
                // For example, with an empty stock file and export set, onRecord is false but the
                // first pass still runs, so every platform item goes unmatched and is added.
                if (onRecord || !import)
                {
                    // First pass, platform to Sage: it runs for export and for the check modes,
                    // never for import.
                    if (!import)
                    {
                        Utility.WriteLog("Checking " + itemlist.record_count + " records");
                        // Every platform item triggers a full scan of the stock file, so the work
                        // grows as items times stock records.
                        foreach (Item item in itemlist.items)
                        {
                            try
                            {
                                bool itemFound = false;


                                // The scan does not stop at a match; it runs to the end of the
                                // file, which leaves onRecord false and is why the cursor is
                                // rewound afterwards.
                                while (onRecord)
                                {
                                    string itemName = oStockRecord.Fields["DESCRIPTION"].Value;
                                    string stockCode = oStockRecord.Fields["STOCK_CODE"].Value;
                                    string saleNominal = oStockRecord.Fields["NOMINAL_CODE"].Value;
                                    string purchaseNominal = oStockRecord.Fields["PURCHASE_NOMINAL_CODE"].Value;
                                    int itemType = oStockRecord.Fields["ITEM_TYPE"].Value;
                                    double itemPrice = oStockRecord.Fields["SALES_PRICE"].Value;
                                    int catagoryID = oStockRecord.Fields["STOCK_CAT"].Value;
                                    // Read moves the category object to this record's STOCK_CAT so
                                    // NAME gives that record's group name.
                                    oStockCategory.Read(catagoryID);
                                    string itemGroup = oStockCategory.Fields["NAME"].Value;

                                    // The code match comes first and is exact and case-sensitive,
                                    // unlike the second pass; a null accounts id falls through to
                                    // the name check.
                                    if (item.accountsid != null && stockCode == item.accountsid)
                                    {
                                        Utility.WriteLog("Found Selrevik Item in Sage by Accounts ID - " + item.name);
                                        itemFound = true;
                                    }
                                    else if (item.name != null && itemName == item.name)
                                    {
                                        itemFound = true;
                                        Utility.WriteLog("Found Selrevik Item in Sage by name - " + item.name);
                                        // The stock code is back-filled only when the accounts id
                                        // is empty or null. The item is then saved so later runs
                                        // match it by code.
                                        if (string.IsNullOrEmpty(item.accountsid))
                                        {
                                            item.accountsid = stockCode;
                                            await new HaloClient(Utility.haloInstance).CreateItem(item);
                                        }
                                    }

                                    onRecord = oStockRecord.MoveNext();
                                }
                                onRecord = oStockRecord.MoveFirst();
                               

                                // A platform item is only acted on after the whole stock file has
                                // been scanned without a match.
                                if (!itemFound)
                                {
                                    if (export)
                                    {

                                        // AddNew starts a new record on the shared cursor; the
                                        // fields set below are kept only if Update succeeds.
                                        oStockRecord.AddNew();


                                        // The description is capped at 50 characters: a
                                        // 60-character name keeps its first 50 and a 50-character
                                        // name stays whole. A null name throws here and falls to
                                        // the per-item catch below.
                                        if (item.name.Length < 51)
                                        {
                                            oStockRecord.Fields["DESCRIPTION"].Value = item.name;
                                        }
                                        else
                                        {
                                            oStockRecord.Fields["DESCRIPTION"].Value = item.name.Substring(0, 50);
                                        }
                                        // The stock code is derived from the platform id, so id 42
                                        // becomes "SELREVIK42".
                                        oStockRecord.Fields["STOCK_CODE"].Value = "SELREVIK" + item.id;
                                        // Nominal codes and the sales price are copied from the
                                        // platform item as they stand.
                                        oStockRecord.Fields["NOMINAL_CODE"].Value = item.nominalcode;
                                        oStockRecord.Fields["PURCHASE_NOMINAL_CODE"].Value = item.purchasenominalcode;
                                        oStockRecord.Fields["SALES_PRICE"].Value = item.baseprice;
                                        // The type is mapped as: consigning needed gives 0, no
                                        // consigning and recurring gives 2, no consigning and not
                                        // recurring gives 1. The import pass reverses this
                                        // mapping.
                                        if (item.doesnotneedconsigning == false)
                                        {
                                            oStockRecord.Fields["ITEM_TYPE"].Value = 0;
                                        }
                                        else if (item.isrecurringitem)
                                        {
                                            oStockRecord.Fields["ITEM_TYPE"].Value = 2;
                                        }
                                        else
                                        {
                                            oStockRecord.Fields["ITEM_TYPE"].Value = 1;
                                        }
                                        Utility.WriteLog("Creating Item in Sage - " + item.name);
                                        itemLog.AppendText("Creating Item in Sage - " + item.name + "(Selrevik ID=" + item.id + ")\r\n");


                                        // Only after a successful Update is the same SELREVIK code
                                        // stored as the accounts id and sent back, so the next run
                                        // matches by code. On failure the platform item is
                                        // unchanged and will be unmatched again next time.
                                        if (oStockRecord.Update())
                                        {
                                            item.accountsid = "SELREVIK" + item.id;
                                            await new HaloClient(Utility.haloInstance).CreateItem(item);
                                            Utility.WriteLog("Item created in Sage - " + item.name);
                                            itemLog.AppendText("Item created in Sage - " + item.name + "(ID=" + item.id + ")\r\n");
                                        }
                                        else
                                        {
                                            Utility.WriteLog("Create Item failed - " + item.name);
                                            itemLog.AppendText("Create Item failed - " + item.name + "(Selrevik ID=" + item.id + ")\r\n");
                                        }
                                        // The added record is now the current one, so rewind
                                        // again for the next item.
                                        onRecord = oStockRecord.MoveFirst();
                                    }
                                    else
                                    {
                                        // In the check modes an unmatched item is only reported;
                                        // nothing is written to either side.
                                        Utility.WriteLog("Item not Found in Sage- " + item.name);
                                        itemLog.AppendText("Item not Found in Sage- " + item.name + "(Selrevik ID=" + item.id + ")\r\n");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The per-item catch logs the error and rewinds the cursor, so the
                                // next item scans from the top and one failing item does not stop
                                // the loop.
                                Utility.WriteLog("Error 2 - " + ex.Message);
                                itemLog.AppendText(ex.Message);
                                onRecord = oStockRecord.MoveFirst();
                            }
                        }
                    }
                    // Rewinding is needed because the first pass can leave the cursor at the end
                    // of the file or on a just-added record.
                    onRecord = oStockRecord.MoveFirst();
                    // The accounts-to-platform pass runs for import and the check modes, but never
                    // for export alone. Import wins when both are set.
                    if (import || !export)
                    {
                        // Second pass, Sage to platform: each stock record is looked up in the
                        // item list fetched at the start, so items created earlier in this call
                        // are not in that list.
                        while (onRecord)
                        {
                            string itemName = oStockRecord.Fields["DESCRIPTION"].Value;
                            string stockCode = oStockRecord.Fields["STOCK_CODE"].Value;
                            string saleNominal = oStockRecord.Fields["NOMINAL_CODE"].Value;
                            string purchaseNominal = oStockRecord.Fields["PURCHASE_NOMINAL_CODE"].Value;
                            int itemType = oStockRecord.Fields["ITEM_TYPE"].Value;
                            double itemPrice = oStockRecord.Fields["SALES_PRICE"].Value;
                            int catagoryID = oStockRecord.Fields["STOCK_CAT"].Value;
                            oStockCategory.Read(catagoryID);
                            string itemGroup = oStockCategory.Fields["NAME"].Value;


                            bool itemFound = false;
                            Item FoundItem = null;

                            foreach (Item item in itemlist.items)
                            {
                                // Here the name is tested before the accounts id, both ignoring
                                // case, and the first matching item wins. For example, a stock
                                // record described as "Widget" matches a platform item named
                                // "WIDGET".
                                if (item.name != null && item.name.Equals(itemName, StringComparison.OrdinalIgnoreCase))
                                {
                                    itemFound = true;
                                    FoundItem = item;
                                    break;
                                }
                                else if (item.accountsid != null && item.accountsid.Equals(stockCode, StringComparison.OrdinalIgnoreCase))
                                {
                                    itemFound = true;
                                    FoundItem = item;
                                    break;
                                }

                            }

                            if (!itemFound)
                            {
                                if (import)
                                {
                                    // The new item is built from the stock record's fields; id is
                                    // null so the platform can assign one when it is created.
                                    Item new_item = new Item();
                                    new_item.accountsid = stockCode;
                                    new_item.name = itemName;
                                    new_item.assetgroup_id = 0;
                                    new_item.id = null;
                                    new_item.nominalcode = saleNominal;
                                    new_item.purchasenominalcode = purchaseNominal;
                                    // Reverse of the export mapping: 0 needs consigning, 1 does
                                    // not, and any other type value is treated as recurring.
                                    if (itemType == 0)
                                    {
                                        new_item.doesnotneedconsigning = false;
                                        new_item.isrecurringitem = false;
                                    }
                                    else if (itemType == 1)
                                    {
                                        new_item.doesnotneedconsigning = true;
                                        new_item.isrecurringitem = false;
                                    }
                                    else
                                    {
                                        new_item.doesnotneedconsigning = true;
                                        new_item.isrecurringitem = true;
                                    }
                                    // The Sage price is read as a double and converted to the
                                    // decimal the platform item holds.
                                    new_item.baseprice = Convert.ToDecimal(itemPrice);


                                    // The stock category name is matched against the asset groups
                                    // ignoring case; the loop does not break, so the last matching
                                    // group wins.
                                    foreach (AssetGroup assetGroup in assetGroup_list)
                                    {
                                        if (assetGroup.name.Equals(itemGroup, StringComparison.OrdinalIgnoreCase))
                                        {
                                            new_item.assetgroup_id = assetGroup.id;
                                        }
                                    }
                                    // With no group of the category's name, the group chosen in
                                    // itemGroupImportCombo is used as a fallback.
                                    if (new_item.assetgroup_id == 0)
                                    {
                                        foreach (AssetGroup assetGroup in assetGroup_list)
                                        {
                                            if (assetGroup.name.Equals(itemGroupImportCombo.Text, StringComparison.OrdinalIgnoreCase))
                                            {
                                                new_item.assetgroup_id = assetGroup.id;
                                            }
                                        }
                                    }
                                    // An item is created only when some group id above zero was
                                    // found; otherwise it is reported, and the id in that message
                                    // is empty because new_item.id is still null.
                                    if (new_item.assetgroup_id > 0)
                                    {
                                        // new_item is replaced by the returned item so the logged
                                        // id is the one the platform returns.
                                        new_item = await new HaloClient(Utility.haloInstance).CreateItem(new_item);
                                        Utility.WriteLog("Item created in Selrevik - " + itemName);
                                        itemLog.AppendText("Item created in Selrevik - " + itemName + " (Selrevik ID=" + new_item.id + ")\r\n");
                                    }
                                    else
                                    {
                                        Utility.WriteLog("Cannot create Item in Selrevik - " + itemName);
                                        itemLog.AppendText("Cannot create Item in Selrevik - " + itemName + " (Selrevik ID=" + new_item.id + ")\r\n");
                                    }
                                }
                                else
                                {
                                    // In the check modes an unmatched stock record is only
                                    // reported.
                                    Utility.WriteLog("Item not found in Selrevik - " + itemName + " (Sage ID=" + stockCode + ")" );
                                    itemLog.AppendText("Item not found in Selrevik - " + itemName + " (Sage ID=" + stockCode + ")" + "\r\n");
                                }

                            }
                            else
                            {
                                Utility.WriteLog("Item found in Selrevik - " + itemName);
                                itemLog.AppendText("Item found in Selrevik - " + itemName + " (Sage ID=" + stockCode + ")" + "\r\n");
                                // Only the name, accounts id, sales nominal and base price are
                                // overwritten from Sage; the purchase nominal, type flags and
                                // asset group keep their platform values.
                                if (import)
                                {
                                    FoundItem.name = itemName;
                                    FoundItem.accountsid = stockCode;
                                    FoundItem.nominalcode = saleNominal;
                                    FoundItem.baseprice = Convert.ToDecimal(itemPrice);
                                    FoundItem = await new HaloClient(Utility.haloInstance).CreateItem(FoundItem);
                                    Utility.WriteLog("Item updated in Selrevik - " + itemName);
                                    itemLog.AppendText("Item updated in Selrevik - " + itemName + " (Selrevik ID=" + FoundItem.id + ")\r\n");
                                }
                                
                            }
                            // The loop ends when MoveNext returns false at the end of the stock
                            // file.
                            onRecord = oStockRecord.MoveNext();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the first pass are mostly caught per item, but any error reaching here
                // ends both passes at once, and the rest of the stock records go unchecked.
                Utility.WriteLog("Error 3 - " + ex.Message);
                itemLog.AppendText("Error 3 - " + ex.Message + "\r\n");
            }

            // This line is reached even when the outer try fails, because any error there is
            // caught and reported. The log always ends with a blank line.
            itemLog.AppendText("\r\n");
        }
    }
}
