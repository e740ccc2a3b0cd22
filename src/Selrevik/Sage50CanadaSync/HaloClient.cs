/*
 * Talks to a remote service's REST API over HTTP for the sync code, reading and creating invoices,
 * bills, purchase orders, clients, suppliers, sites, items, lookups, asset groups, taxes, payments
 * and control settings. Authentication runs AuthInfo to find the token endpoint, then GetToken to
 * post client credentials, while RefreshToken reuses the token cached on the shared static
 * HaloInstance until it nears expiry. Each data method calls HaloAPI for a new HttpClient carrying
 * the base address, the app-name header and a bearer token, then sends one request or a paged
 * series and deserializes the JSON with Newtonsoft. Failures are logged through Utility.WriteLog
 * and usually come back as an object whose _warning holds the message; some methods return null or
 * an empty result instead. An instance URL containing localhost:3000 is sent to fixed local ports
 * instead.
 */
using Newtonsoft.Json;
using HaloAccountsIntegrator.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// Holds no state of its own. The configuration, credentials and cached token all live on the
    /// static _haloInstance, which every method reads and HaloAPI writes.
    /// </summary>
    public class HaloClient : IHaloClient
    {
        /// <summary>
        /// Static, so every HaloClient in the process shares one HaloInstance, and constructing
        /// another client replaces it for the existing ones too. HaloAPI stores the refreshed token
        /// here, so the token cache is shared in the same way.
        /// </summary>
        public static HaloInstance _haloInstance;

        /// <summary>
        /// Only stores the instance; no request is made until a method runs.
        /// </summary>
        public HaloClient(HaloInstance haloInstance)
        {
            _haloInstance = haloInstance;
        }

        public async Task<AuthInfo> AuthInfo()
        {
            // A URL containing localhost:3000 skips the network and returns a fixed auth_url, so
            // GetToken then posts to that local port's /token.
            if (_haloInstance.instanceUrl.Contains("localhost:3000"))
            {
                return new AuthInfo { auth_url = "http://localhost:49490" };
            }
            // Exceptions from the request or from deserializing are caught below, logged with the
            // inner exception, and turned into a null return.
            try
            {
                // A new HttpClient per call, disposed when the block ends; no connection is kept
                // between calls.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("halo-app-name", "halo-accounts-integrator");
                    // Trim('/') strips slashes at both ends of instanceUrl, so a URL entered with
                    // or without a trailing slash gives the same single slash before api/AuthInfo.
                    var response = await client.GetAsync(_haloInstance.instanceUrl.Trim('/') + "/api/AuthInfo");
                    if (response.IsSuccessStatusCode)
                    {
                        // The deserialized auth_url and tenant_id are what GetToken builds its
                        // token URL from.
                        return (AuthInfo)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(AuthInfo));
                    }
                    // A non-success status is only logged; control falls through to the null
                    // return, the same result as an exception.
                    Utility.WriteLog($"AuthInfo error : {(int)response.StatusCode} - {response.ReasonPhrase}");
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLog($"AuthInfo error : {ex.Message} -  {ex.InnerException}");
            }
            // A null here reaches GetToken, where reading auth_url throws inside its try and ends
            // up as tokenResult.error.
            return null;
        }

        public async Task<InstanceInfo> InstanceInfo()
        {
            // By default the endpoint sits under /api on the instance, while the local override
            // below uses port 49489 with no api segment, the same base HaloAPI uses locally.
            string url = _haloInstance.instanceUrl.Trim('/') + "/api/InstanceInfo";
            if (_haloInstance.instanceUrl.Contains("localhost:3000"))
            {
                url = "http://localhost:49489/InstanceInfo";
            }
            try
            {
                // Same per-call client pattern as AuthInfo: the header is set, one GET is sent,
                // and the client is disposed.
                using (var client = new HttpClient())
                {
                    
                    client.DefaultRequestHeaders.Add("halo-app-name", "halo-accounts-integrator");
                    var response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        return (InstanceInfo)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InstanceInfo));
                    }
                    // A non-success status is logged and the method returns null; an exception
                    // logs only its message, without the inner exception that AuthInfo adds.
                    Utility.WriteLog($"InstanceInfo error : {(int)response.StatusCode} - {response.ReasonPhrase}");
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLog($"InstanceInfo error : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Runs the client-credentials grant. When it returns, the result is never null: on success
        /// token is filled and error is not assigned; on any failure token stays unset and error
        /// holds the logged message.
        /// </summary>
        public async Task<OAuthTokenResult> GetToken(string clientID, string secret)
        {
            // Must run first, because both the token URL and the optional tenant come from its
            // result.
            var authInfo = await AuthInfo();
            // Created before the request so every exit path below can fill in either token or
            // error on the same object.
            OAuthTokenResult tokenResult = new OAuthTokenResult();
            // clientID and secret are URL-encoded into the form body.
            string bodyParameters = "client_id=" + Uri.EscapeDataString(clientID) + "&grant_type=client_credentials&scope=all&client_secret=" + Uri.EscapeDataString(secret);
            using (var client = new HttpClient())
            {
                try
                {
                    client.DefaultRequestHeaders.Add("halo-app-name", "halo-accounts-integrator");
                    // The token endpoint is auth_url with trailing slashes trimmed plus /token. If
                    // AuthInfo returned null, this dereference throws and the outer catch records
                    // the exception message as the error.
                    string tokenURL = authInfo.auth_url.Trim('/') + "/token";
                    // The tenant is added as a query parameter only when tenant_id has
                    // non-whitespace content; otherwise the bare /token URL is used.
                    if (!string.IsNullOrWhiteSpace(authInfo.tenant_id))
                    {
                        tokenURL = tokenURL + "?tenant="+ authInfo.tenant_id;
                    }
                    // The body is sent form-urlencoded, the format the client-credentials grant
                    // expects, and not as JSON like the other POSTs in this class.
                    var response = await client.PostAsync(tokenURL, new StringContent(bodyParameters, Encoding.UTF8, "application/x-www-form-urlencoded"));
                    if (response.IsSuccessStatusCode)
                    {
                        tokenResult.token = (OAuthToken)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(OAuthToken));
                        // The expiry is stored 60 seconds early and in UTC to match RefreshToken's
                        // comparison. Example: expires_in of 3600 gives an expiry_date 3540
                        // seconds after now.
                        tokenResult.token.expiry_date = DateTime.UtcNow.AddSeconds(Convert.ToDouble(tokenResult.token.expires_in - 60));
                    }
                    else
                    {
                        try
                        {
                            // A failed token response is first read as a JSON error object. If
                            // that parses but errorDescription is blank, the status is the error.
                            OAuthTokenError errors = (OAuthTokenError)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(OAuthTokenError));
                            if (!string.IsNullOrWhiteSpace(errors.errorDescription))
                            {
                                Utility.WriteLog(errors.errorDescription);
                                tokenResult.error = errors.errorDescription;
                            }
                            else
                            {
                                // The fallback text uses the same "GetToken error : code - reason"
                                // form as the catch below, so callers see one message shape for
                                // status failures.
                                tokenResult.error = $"GetToken error : {(int)response.StatusCode} - {response.ReasonPhrase}";
                                Utility.WriteLog(tokenResult.error);
                            }

                        }
                        catch
                        {
                            // Reached when the error body is not valid JSON, or when it
                            // deserializes to null (for example an empty body) so that reading
                            // errorDescription throws; the status code and reason become the
                            // error.
                            string log = $"GetToken error : {(int)response.StatusCode} - {response.ReasonPhrase}";
                            Utility.WriteLog(log);
                            tokenResult.error = log;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures of the request itself, including the null-authInfo case,
                    // and records only the exception message with no status.
                    string log = $"GetToken error : " + ex.Message;
                    Utility.WriteLog(log);
                    tokenResult.error = log;
                }
            }
            return tokenResult;
        }

        /// <summary>
        /// Fetches a new token when none is cached or when less than five minutes remain before
        /// expiry_date. Combined with GetToken's 60-second margin, a 3600-second token is reused
        /// until about 3240 seconds after issue. It does not store the result; HaloAPI assigns it
        /// back to the shared instance.
        /// </summary>
        public async Task<OAuthToken> RefreshToken()
        {
            if (_haloInstance.haloToken == null || _haloInstance.haloToken.expiry_date.AddMinutes(-5) < DateTime.UtcNow)
            {
                // If GetToken fails, its token is unset and that empty token is returned, so the
                // next call tries again.
                return (await GetToken(_haloInstance.clientID, _haloInstance.secret)).token;
            }
            return _haloInstance.haloToken;
        }

        /// <summary>
        /// Collects every page of sales invoices into one view. With all=false the query sends
        /// notpostedonly=true. A paidstatus of 1 adds a filter for payment statuses 0, 1 and -1,
        /// and any other value sends no payment filter.
        /// </summary>
        public async Task<InvoiceHeader_View> GetInvoices(bool all, int paidstatus)
        {
            // HaloAPI runs before the try, so an error while building the client or fetching the
            // token is not caught by this method's catch.
            using (var client = await HaloAPI())
            {
                try
                {

                    // Accumulates pages; its record_count and invoices are filled from the
                    // server's responses inside the loop.
                    InvoiceHeader_View invoicesView = new InvoiceHeader_View(); //invoices array

                    int page_no = 1;
                    int page_size = 50;
                    int record_count = 99999;

                    string paidstring = ""; // all = &paymentstatuses=0,1,-1
                    string notpostedonly;
                    // The flag is sent as the literal text "true" or "false" in the query string.
                    if (all) { notpostedonly = "false"; }
                    else { notpostedonly = "true"; }

                    // Only the exact value 1 adds the filter; 0 or any other value leaves
                    // paidstring empty.
                    if (paidstatus == 1) { paidstring = "&paymentstatuses=0,1,-1"; }

                    // record_count starts at 99999 so the first page is always fetched. After that
                    // the server's count decides. For example, 120 records fetch pages 1, 2 and 3
                    // (offsets 0, 50 and 100 are below 120) and stop at 150.
                    while ((page_no - 1) * page_size < record_count)
                    {
                        // Each page asks for invoice lines and sales invoices, and excludes
                        // credits and purchase-order invoices; page_no advances only after a
                        // successful page.
                        var response = await client.GetAsync("invoice?pageinate=true&page_size="+ page_size +"&page_no="+page_no+"&order=name&notpostedonly="+notpostedonly+"&" +
                                            "includelines=true&includeinvoices=true&includecredits=false&includepoinvoices=false&order=invoice_date"+paidstring+"&ignore_non_third_party=true");
                        if (response.IsSuccessStatusCode)
                        {
                            InvoiceHeader_View result = (InvoiceHeader_View)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InvoiceHeader_View));

                            //get next pages
                            page_no += 1;
                            // The count is taken from each page, so the latest page decides when
                            // the loop stops, and the same value is copied onto the returned view.
                            record_count = result.record_count;
                            invoicesView.record_count = result.record_count;

                            // The first page's list becomes the accumulator and later pages are
                            // appended to it. A null list on a later page makes AddRange throw,
                            // which the catch turns into a warning view.
                            if (invoicesView.invoices == null)
                                invoicesView.invoices = result.invoices;
                            else
                                invoicesView.invoices.AddRange(result.invoices);
                        }
                        else
                        {
                            //stop while loop
                            record_count = 0;
                            // Setting record_count to zero above ends the loop after this pass.
                            // The message includes the status code, the reason and the response
                            // body.
                            string error = $"GetInvoices error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                            Utility.WriteLog(error);
                            // Replaces the view built so far, so callers get only the warning and
                            // none of the pages that did succeed.
                            invoicesView = new InvoiceHeader_View { _warning = error };
                        }
                    }
                    return invoicesView;
                }
                catch (Exception ex)
                {
                    // Exceptions during paging, including JSON errors, discard any pages already
                    // collected and return a view holding only the message.
                    string log = $"GetInvoices error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new InvoiceHeader_View { _warning = log };
                }
            }
        } //end GetInvoices

        /// <summary>
        /// Uses the same paging and failure rules as GetInvoices, but asks for purchase-order
        /// invoices only (includeinvoices=false, includepoinvoices=true) and applies no
        /// payment-status filter.
        /// </summary>
        public async Task<InvoiceHeader_View> getBills(bool all, int paidstatus)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    string notpostedonly;
                    if (all) { notpostedonly = "false"; } 
                    else { notpostedonly = "true"; }

                    InvoiceHeader_View invoicesView = new InvoiceHeader_View(); //invoices array

                    int page_no = 1;
                    int page_size = 50;
                    int record_count = 99999;

                    // Example: a record_count of 50 fetches only page 1, since offset 50 is not
                    // below 50; a count of 51 fetches pages 1 and 2.
                    while ((page_no - 1) * page_size < record_count)
                    {
                        var response = await client.GetAsync("invoice?pageinate=true&page_size="+page_size+"&page_no="+page_no+"&order=name&notpostedonly="+notpostedonly+"&" +
                                                                "includelines=true&includeinvoices=false&includecredits=false&includepoinvoices=true&order=invoice_date");
                        if (response.IsSuccessStatusCode)
                        {
                            // Each page's JSON has the same shape as the sales-invoice list, so it
                            // reuses InvoiceHeader_View.
                            InvoiceHeader_View result = (InvoiceHeader_View)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InvoiceHeader_View));

                            //get next pages
                            page_no += 1;
                            record_count = result.record_count;
                            invoicesView.record_count = result.record_count;

                            if (invoicesView.invoices == null)
                                invoicesView.invoices = result.invoices;
                            else
                                invoicesView.invoices.AddRange(result.invoices);
                        }
                        else
                        {
                            // Zero ends the loop, and the warning view built below replaces any
                            // pages already gathered.
                            record_count = 0;
                            string error = $"GetBills error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                            Utility.WriteLog(error);
                            invoicesView = new InvoiceHeader_View { _warning = error };
                        }
                    }
                    return invoicesView;
                }
                catch (Exception ex)
                {
                    string log = $"GetInvoices error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new InvoiceHeader_View { _warning = log };
                }
            }
        } //end getBills

        /// <summary>
        /// Fetches one invoice with includedetails=true. On success it returns the deserialized
        /// invoice; on a non-success status or an exception it returns a fresh InvoiceHeader
        /// carrying only _warning.
        /// </summary>
        public async Task<InvoiceHeader> GetOneInvoice(int id)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    InvoiceHeader result = new InvoiceHeader();
                    // The id is appended directly to the path, and the query asks for full
                    // details.
                    var response = await client.GetAsync("invoice/"+id+"?includedetails=true");
                    if (response.IsSuccessStatusCode)
                    {
                        result = (InvoiceHeader)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InvoiceHeader));
                    }
                    else
                    {
                        string error = $"GetInvoice error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new InvoiceHeader { _warning = error };
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string log = $"GetInvoices error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new InvoiceHeader { _warning = log };
                }
            }
        }

        /// <summary>
        /// Follows the same single-record pattern as GetOneInvoice, for a purchase order at
        /// PurchaseOrder/{id}.
        /// </summary>
        public async Task<SupplierOrderHeader> GetOnePurchaseOrder(int id)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    SupplierOrderHeader result = new SupplierOrderHeader();
                    var response = await client.GetAsync("PurchaseOrder/" + id + "?includedetails=true");
                    if (response.IsSuccessStatusCode)
                    {
                        result = (SupplierOrderHeader)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(SupplierOrderHeader));
                    }
                    else
                    {
                        string error = $"GetOnePurchaseOrder error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new SupplierOrderHeader { _warning = error };
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string log = $"GetOnePurchaseOrder error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new SupplierOrderHeader { _warning = log };
                }
            }
        }

        /// <summary>
        /// Posts the invoice wrapped in a one-element JSON array, as every create and update method
        /// here does, and reads the response body back as a single InvoiceHeader.
        /// </summary>
        public async Task<InvoiceHeader> CreateInvoice(InvoiceHeader invoiceHeader)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { invoiceHeader }.ToArray());
                    var response = await client.PostAsync("invoice", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (InvoiceHeader)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InvoiceHeader));
                    }
                    else
                    {
                        // A failure returns a new InvoiceHeader with only _warning set, so callers
                        // tell success from failure by checking _warning.
                        string error = $"CreateInvoice error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new InvoiceHeader { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateInvoice error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new InvoiceHeader { _warning = log };
                }
            }
        }

        

        /// <summary>
        /// Pages through client records 50 at a time, ordered by name and limited by
        /// only_invoice_sync_customers=true, using the accumulation and failure rules of
        /// GetInvoices.
        /// </summary>
        public async Task<Area_View> GetClients(long ticketId, bool idOnly = false)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Area_View areaView = new Area_View(); //clients array

                    int page_no = 1;
                    int page_size = 50;
                    int record_count = 99999;

                    while ((page_no - 1) * page_size < record_count)
                    {
                        var response = await client.GetAsync("client?pageinate=true&page_size="+page_size+"&page_no="+page_no+"&order=name&only_invoice_sync_customers=true");
                        if (response.IsSuccessStatusCode)
                        {
                            Area_View result = (Area_View)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Area_View));
                            //get next pages
                            page_no += 1;
                            record_count = result.record_count;
                            areaView.record_count = result.record_count;
                            // As in GetInvoices, the first page's list is kept and later pages are
                            // appended; a null list on a later page throws into the catch.
                            if (areaView.clients == null)
                                areaView.clients = result.clients;
                            else
                                areaView.clients.AddRange(result.clients);
                        }
                        else
                        {
                            record_count = 0;
                            string error = $"GetClients error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                            Utility.WriteLog(error);
                            // Any clients already gathered are dropped in favour of the warning
                            // view.
                            areaView = new Area_View { _warning = error };
                        }
                    }
                    return areaView;
                }
                catch (Exception ex)
                {
                    string log = $"GetClients error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Area_View { _warning = log };
                }
            }
        }

        /// <summary>
        /// Pages through all suppliers ordered by name with no filter; pages accumulate into
        /// suppliers under the same rules as the other paged lists.
        /// </summary>
        public async Task<Company_View> GetVendors()
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Company_View companiesView = new Company_View(); //vendors array

                    int page_no = 1;
                    int page_size = 50;
                    int record_count = 99999;

                    while ((page_no - 1) * page_size < record_count)
                    {
                        var response = await client.GetAsync("supplier?pageinate=true&page_size="+page_size+"&page_no="+page_no+"&order=name");
                        if (response.IsSuccessStatusCode)
                        {
                            // The supplier list page is read into Company_View, whose record_count
                            // drives the loop condition.
                            Company_View result = (Company_View)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Company_View));
                            
                            //get next pages
                            page_no += 1;
                            record_count = result.record_count;
                            companiesView.record_count = result.record_count;
                            if (companiesView.suppliers == null)
                                companiesView.suppliers = result.suppliers;
                            else
                                companiesView.suppliers.AddRange(result.suppliers);
                        }
                        else
                        {
                            record_count = 0;
                            string error = $"GetVendors error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                            Utility.WriteLog(error);
                            companiesView = new Company_View { _warning = error };
                        }
                    }
                    return companiesView;
                }
                catch (Exception ex)
                {
                    string log = $"GetVendors error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Company_View { _warning = log };
                }
            }
        }

        /// <summary>
        /// Unlike GetOneInvoice, a non-success status here is only logged. The default Company
        /// created below is returned with no _warning, so only an exception sets _warning.
        /// </summary>
        public async Task<Company> GetOneVendor(long supplierid)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    // Returned unchanged when the status is non-success, so callers then receive
                    // an empty record.
                    Company result = new Company();
                    var response = await client.GetAsync("supplier/" + supplierid);

                    if (response.IsSuccessStatusCode)
                    {
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        result = (Company)JsonConvert.DeserializeObject(stringResponse, typeof(Company));

                    }
                    else
                    {
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        Utility.WriteLog($"GetVendor error ({(int)response.StatusCode} {response.ReasonPhrase}): {stringResponse}");
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    string log = $"GetVendor error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Company { _warning = log };
                }
            }
        }

        /// <summary>
        /// Posts the supplier as a one-element array to the supplier endpoint and returns the
        /// server's copy, or a Company with only _warning set.
        /// </summary>
        public async Task<Company> CreateVendor(Company company)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { company }.ToArray());
                    var response = await client.PostAsync("supplier", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Company)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Company));
                    }
                    else
                    {
                        string error = $"CreateVendor error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Company { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    // The exception path logs under the CreateClient label, so log lines from this
                    // method appear under that name.
                    string log = $"CreateClient error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Company { _warning = log };
                }
            }
        }

        /// <summary>
        /// Behaves like GetOneVendor for clients: a non-success status is logged and a default Area
        /// with no _warning is returned, while an exception sets _warning.
        /// </summary>
        public async Task<Area> GetOneClient(long clientid)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Area result = new Area();
                    var response = await client.GetAsync("client/" + clientid);

                    if (response.IsSuccessStatusCode)
                    {
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        result = (Area)JsonConvert.DeserializeObject(stringResponse, typeof(Area));

                    }
                    else
                    {
                        var stringResponse = await response.Content.ReadAsStringAsync();                        
                        Utility.WriteLog($"GetClients error ({(int)response.StatusCode} {response.ReasonPhrase}): {stringResponse}");
                    }
                    
                    return result;
                }
                catch (Exception ex)
                {
                    string log = $"GetClients error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Area { _warning = log };
                }
            }
        }

        /// <summary>
        /// Posts the client as a one-element array to the client endpoint; on failure it returns an
        /// Area carrying only _warning.
        /// </summary>
        public async Task<Area> CreateClient(Area area)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { area }.ToArray());
                    var response = await client.PostAsync("client", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Area)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Area));
                    }
                    else
                    {
                        string error = $"CreateClient error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Area { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateClient error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Area { _warning = log };
                }
            }
        }

        /// <summary>
        /// A null siteid concatenates as an empty string, so the request goes to site/ with the
        /// includedetails query and no id.
        /// </summary>
        public async Task<Site> GetOneSite(int? siteid)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Site result = new Site();
                    var response = await client.GetAsync("site/" + siteid+ "?includedetails=true");

                    if (response.IsSuccessStatusCode)
                    {
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        result = (Site)JsonConvert.DeserializeObject(stringResponse, typeof(Site));

                    }
                    else
                    {
                        // As in GetOneVendor, a failed status is only logged and the empty Site
                        // created above is returned without _warning.
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        Utility.WriteLog($"GetOneSite error ({(int)response.StatusCode} {response.ReasonPhrase}): {stringResponse}");
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    string log = $"GetOneSite error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Site { _warning = log };
                }
            }
        }

        /// <summary>
        /// Pages through items ordered by name, 50 per request, with the same accumulation and
        /// failure rules as the other paged lists.
        /// </summary>
        public async Task<Item_View> GetItems(long ticketId, bool idOnly = false)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Item_View itemsView = new Item_View();

                    int page_no = 1;
                    int page_size = 50;
                    int record_count = 99999;

                    while ((page_no - 1) * page_size < record_count)
                    {
                        var response = await client.GetAsync("item?pageinate=true&page_size="+page_size+"&page_no="+page_no+"&order=name");
                        if (response.IsSuccessStatusCode)
                        {
                            Item_View result = (Item_View)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Item_View));
                            
                            //get next pages
                            page_no += 1;
                            record_count = result.record_count;
                            itemsView.record_count = result.record_count;
                            // Each successful page is appended to the items list kept from page 1.
                            if (itemsView.items == null)
                                itemsView.items = result.items;
                            else
                                itemsView.items.AddRange(result.items);
                        }
                        else
                        {
                            record_count = 0;
                            string error = $"GetItems error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                            Utility.WriteLog(error);
                            itemsView = new Item_View { _warning = error };
                        }
                    }
                    return itemsView;
                }
                catch (Exception ex)
                {
                    string log = $"GetItems error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Item_View { _warning = log };
                }
            }
        }

        /// <summary>
        /// Unlike GetOneSite, a non-success status here does set _warning. A null itemID makes the
        /// path item/ with no id.
        /// </summary>
        public async Task<Item> GetItem(int? itemID)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Item item = new Item();
                    var response = await client.GetAsync("item/"+itemID);
                    if (response.IsSuccessStatusCode)
                    {
                        item = (Item)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Item));
                    }
                    else
                    {
                        string error = $"GetItems error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        item = new Item { _warning = error };
                    }
                    return item;
                }
                catch (Exception ex)
                {
                    string log = $"GetItems error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Item { _warning = log };
                }
            }
        }

        /// <summary>
        /// Posts the item as a one-element array and returns the created Item, or an Item with only
        /// _warning set.
        /// </summary>
        public async Task<Item> CreateItem(Item item)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { item }.ToArray());
                    var response = await client.PostAsync("item", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Item)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Item));
                    }
                    else
                    {
                        string error = $"CreateItem error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Item { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateItem error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Item { _warning = log };
                }
            }
        }

        /// <summary>
        /// Reads one lookup list, selected by a fixed lookupid, with showallcodes=true. There are
        /// three outcomes: the deserialized list on success, an empty list on a non-success status
        /// (not logged), and null on an exception.
        /// </summary>
        public async Task<List<Lookup>> getLookups()
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    List<Lookup> lookups = new List<Lookup>();
                    var response = await client.GetAsync("Lookup?showallcodes=true&lookupid=67");
                    if (response.IsSuccessStatusCode)
                    {
                        var stringresponse = await response.Content.ReadAsStringAsync();
                        lookups = (List<Lookup>)JsonConvert.DeserializeObject(stringresponse, typeof(List<Lookup>));
                    }
                    // A non-success status leaves the empty list created above, so callers cannot
                    // tell a failed call from a list with no entries.
                    return lookups;
                }
                catch (Exception ex)
                {
                    Utility.WriteLog("GetAssetGroups error : " + ex.Message);
                    // Callers must handle null here as well as an empty list.
                    return null;
                }
            }
        }

        /// <summary>
        /// Posts one lookup as a one-element array and returns the server's copy, or a Lookup with
        /// only _warning set.
        /// </summary>
        public async Task<Lookup> CreateLookup(Lookup lookup)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { lookup }.ToArray());
                    var response = await client.PostAsync("lookup", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Lookup)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Lookup));
                    }
                    else
                    {
                        string error = $"CreateLookup error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Lookup { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateLookup error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Lookup { _warning = log };
                }
            }
        }

        /// <summary>
        /// Lists asset groups ordered by name, with the same three outcomes as getLookups: the
        /// list, an empty list on a failed status, or null on an exception.
        /// </summary>
        public async Task<List<AssetGroup>> GetAssetGroups()
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    List<AssetGroup> asssetGroup_list = new List<AssetGroup>();
                    var response = await client.GetAsync("AssetGroup?order=name");
                    if (response.IsSuccessStatusCode)
                    {
                        var stringresponse = await response.Content.ReadAsStringAsync();
                        asssetGroup_list = (List<AssetGroup>)JsonConvert.DeserializeObject(stringresponse, typeof(List<AssetGroup>));
                    }
                    return asssetGroup_list;
                }
                catch (Exception ex)
                {
                    Utility.WriteLog("GetAssetGroups error : " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates one asset group using the one-element-array POST pattern, and returns _warning
        /// on failure.
        /// </summary>
        public async Task<AssetGroup> CreateAssetGroup(AssetGroup assetGroup)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { assetGroup }.ToArray());
                    var response = await client.PostAsync("assetgroup", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (AssetGroup)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(AssetGroup));
                    }
                    else
                    {
                        string error = $"CreateAssetGroup error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new AssetGroup { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateAssetGroup error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new AssetGroup { _warning = log };
                }
            }
        }

        /// <summary>
        /// Lists all taxes by name with showall=true. It returns an empty list on a non-success
        /// status and null on an exception.
        /// </summary>
        public async Task<List<Tax>> GetTaxes()
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    List<Tax> tax_List = new List<Tax>();
                    var response = await client.GetAsync("Tax?order=name&showall=true");
                    if (response.IsSuccessStatusCode)
                    {
                        var stringresponse = await response.Content.ReadAsStringAsync();
                        tax_List = (List<Tax>)JsonConvert.DeserializeObject(stringresponse, typeof(List<Tax>));
                    }
                    return tax_List;
                }
                catch (Exception ex)
                {
                    Utility.WriteLog("GetTax error : " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates one tax record the same way as the other create methods.
        /// </summary>
        public async Task<Tax> CreateTax(Tax tax)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { tax }.ToArray());
                    var response = await client.PostAsync("tax", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Tax)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Tax));
                    }
                    else
                    {
                        string error = $"CreateTax error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Tax { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreateTax error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Tax { _warning = log };
                }
            }
        }

        /// <summary>
        /// Posts a payment to the invoicepayment endpoint as a one-element array and returns the
        /// deserialized payment, or one carrying only _warning.
        /// </summary>
        public async Task<InvoicePayment> CreateInvoicePayment(InvoicePayment payment)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { payment }.ToArray());
                    var response = await client.PostAsync("invoicepayment", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (InvoicePayment)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(InvoicePayment));
                    }
                    else
                    {
                        string error = $"CreatePayment error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new InvoicePayment { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"CreatePayment error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new InvoicePayment { _warning = log };
                }
            }
        }

        /// <summary>
        /// Sends the control settings by POST to the same control path that GetControl reads,
        /// wrapped in a one-element array.
        /// </summary>
        public async Task<Control> UpdateControl(Control control)
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    var content = JsonConvert.SerializeObject(new[] { control }.ToArray());
                    var response = await client.PostAsync("control", new StringContent(content, Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        return (Control)JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), typeof(Control));
                    }
                    else
                    {
                        string error = $"UpdateControl error ({(int)response.StatusCode} {response.ReasonPhrase}): {await response.Content.ReadAsStringAsync()}";
                        Utility.WriteLog(error);
                        return new Control { _warning = error };
                    }
                }
                catch (Exception ex)
                {
                    string log = $"UpdateControl error : " + ex.Message;
                    Utility.WriteLog(log);
                    return new Control { _warning = log };
                }
            }
        }

        /// <summary>
        /// Reads the control settings. A non-success status returns a default Control whose
        /// _warning holds only the reason phrase, with no body; an exception returns null, so
        /// callers need to check both.
        /// </summary>
        public async Task<Control> GetControl()
        {
            using (var client = await HaloAPI())
            {
                try
                {
                    Control control = new Control();
                    var response = await client.GetAsync("Control");
                    if (response.IsSuccessStatusCode)
                    {
                        var stringresponse = await response.Content.ReadAsStringAsync();
                        control = (Control)JsonConvert.DeserializeObject(stringresponse, typeof(Control));
                    }
                    else
                    {
                        // The status code goes only to the log, not into _warning.
                        control._warning = response.ReasonPhrase;
                        Utility.WriteLog("Failed to GET control - " + response.ReasonPhrase + " -- "+response.StatusCode.ToString());
                    }
                    return control;
                }
                catch (Exception ex)
                {
                    Utility.WriteLog("GetControl error : " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the authorized client that every data method awaits once per call and disposes
        /// through its using block. A paging loop therefore reuses one token across all its pages,
        /// and the token is checked only when the client is built.
        /// </summary>
        public async Task<HttpClient> HaloAPI()
        {
            // The trailing slash matters: HttpClient resolves relative paths such as invoice
            // against BaseAddress, and without the final slash the api segment would be replaced
            // rather than extended.
            string baseUrl = _haloInstance.instanceUrl.Trim('/') + "/api/";
            if (_haloInstance.instanceUrl.Contains("http://localhost:3000"))
            {
                baseUrl = "http://localhost:49489/";
            }
            HttpClient httpClient = new HttpClient { BaseAddress = new Uri(baseUrl) };
            httpClient.DefaultRequestHeaders.Add("halo-app-name", "halo-accounts-integrator");
            // The refreshed token is stored on the shared static instance, so every HaloClient
            // sees it. If the refresh fails, haloToken becomes null and the next call tries to
            // fetch a token again.
            _haloInstance.haloToken = await RefreshToken();
            // With no token the access token is null, so requests go out with the Bearer scheme
            // and no parameter, and the server's response decides the outcome.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _haloInstance.haloToken?.access_token);
            return httpClient;
        }
    }
}
