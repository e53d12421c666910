/*
 * Signs the app in to Microsoft Graph, keeps a Graph client built from the resulting token, and
 * creates or finds the mail folders for a slash-separated path, one level per segment.
 * Tab2Graph_Login fills Constants.resultTar through the token provider, CreateMSGraphObjTar turns
 * that token into Constants.graphClientTar, and the folder methods use that client, so sign-in
 * must come first. On a duplicate-name error a level is looked up by name instead of created. On
 * listed connection or token errors, RefreshOTar gets a new token and rebuilds the client, and the
 * request is tried once more. Constants.iAsyncThreadRet is a flag shared with the refresh: 0 while
 * it runs and 1 once it has returned. Folder requests block the calling thread, and most failures
 * are logged with a short code and handed back as an empty id or null rather than thrown.
 */
using AppKit;
using Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Passing true to ActivateIgnoringOtherApps brings this app to the front even while
		/// another app is active.
		/// </summary>
		public void BringWindowFront()
        {
			NSApplication.SharedApplication.ActivateIgnoringOtherApps (true);
		}

		//*****************************************************************************
		public async Task<int> Tab2Graph_Login()
        {
            // The await hands the caller an unfinished task at once, and the sign-in starts about
            // 50 ms later.
            await Task.Delay(50);
            try
            {
                // The same three Constants values fill the tenant, client and secret fields here
                // and in RefreshGraphTarToken. The provider built from them is kept in
                // Constants.tokenProviderTar, and later refreshes reuse that provider.
                AccessParameters parameters = new AccessParameters();

                parameters.TenantId = Constants.DT;
                parameters.ClientId = Constants.DC;
                parameters.ClientSecret = Constants.TC;
                parameters.UserId = "";

                // The interactive sign-in sets Constants.resultTar and Constants.iAsyncThreadRet.
                Constants.tokenProviderTar = new GraphTokenProviderTar(parameters);
                Constants.tokenProviderTar.GetAccessToken();
                // The return value follows an exit-code style: 0 means a token result is present
                // in Constants.resultTar, and 1 means none is present or the sign-in threw.
                return Constants.resultTar == null ? 1 : 0;
            }
            catch (Exception ex)
            {
                // Formatting the exception with {0} uses its ToString, which includes the type
                // name, message and stack trace. The same pattern is used throughout the file, and
                // the folder methods rely on it when they search that text.
                string strLine = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strLine + " in DL.T2EL.001");
                // The worker waits for this flag, so a failed sign-in must set it too.
                Constants.iAsyncThreadRet = 1;
                return 1;
            }
        }

		//**********************************************************************************
		public void CreateMSGraphObjTar()
        {
            // This reads Constants.resultTar.AccessToken, so it has to run after a successful
            // sign-in or refresh. RefreshOTar calls it again after every successful refresh. If
            // resultTar is null, the dereference throws, and the throw lands in the catch below.
            try
            {
                // If this throws, the previous client stays in Constants.graphClientTar and the
                // error is only logged.
                // MACMBOX_GRAPH_URL can point the client at another Graph host; unset, the SDK's
                // default stays.
                Constants.graphClientTar = new Microsoft.Graph.GraphServiceClient(new CustomTokenCredential(Constants.resultTar.AccessToken), null, Environment.GetEnvironmentVariable("MACMBOX_GRAPH_URL"));
                // The SDK's backing store sends only the values changed since a model was last
                // posted, so a retry that posts the same model again would send it empty: the
                // plain JSON writer sends every value each time.
                Microsoft.Kiota.Abstractions.Serialization.SerializationWriterFactoryRegistry.DefaultInstance.ContentTypeAssociatedFactories["application/json"] = new Microsoft.Kiota.Serialization.Json.JsonSerializationWriterFactory();
			}
            catch (Exception ex)
            {
                // A failure here is only logged, and callers get no return value to check. They
                // will still use whatever Constants.graphClientTar held before.
                string strLine = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strLine + " in Dl.CMSGOT.001");
            }
		}

		//********************************************************************************
		public string CreateFolderOut(string dir)
		{
			// lenInd holds the position of the next "/" in the unparsed rest, and -1 means no
			// slash is left. strDirTmp is that rest. strLastDir is the name of the current level,
			// and it stays empty until the first level is handled. strRetDirID is the id of the
			// last level made or found, which becomes the parent of the next level.
			int lenInd = 0;
			string strDirTmp = dir;
			string strLastDir = "";
			string strRetDirID = "";

			try
			{                

				// Example for "Work/Projects/Alpha": "Work" is posted at the top level, "Projects"
				// is posted under Work's id, and "Alpha" is posted under Projects' id by the
				// last-piece branch, which then leaves the loop. The method returns Alpha's id.
				while (lenInd != -1)
				{
					lenInd = strDirTmp.IndexOf("/");
                    if (lenInd != -1)
                    {
						// The segment before the slash is the name of the level handled in this
						// pass.
						string strCutPart = strDirTmp.Substring(0, lenInd);

						// An empty strLastDir means no level has been handled yet, so this segment
						// goes into the mailbox's top-level folder list rather than under a
						// parent.
						if (strLastDir.Length <= 0)
						{
                            strLastDir = strCutPart;

                            Microsoft.Graph.Models.MailFolder mailFolderLevel0 = new Microsoft.Graph.Models.MailFolder
                            {
                                DisplayName = strLastDir,
                                IsHidden = false,
                            };

                            try
                            {
                                Microsoft.Graph.Models.MailFolder? result = null;
                                try
                                {
                                    // GetAwaiter().GetResult() blocks until the request ends and
                                    // rethrows the request's own exception, not a wrapping
                                    // AggregateException.
                                    result = Constants.graphClientTar.Me.MailFolders.PostAsync(mailFolderLevel0).GetAwaiter().GetResult();
                                }
                                catch (System.Exception ex)
                                {
                                    // The exception text is searched for fixed phrases. Because
                                    // that text includes the type name, names such as
                                    // HttpRequestException and TaskCanceledException match as well
                                    // as message wording.
                                    string strLine = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                                    // A folder that already exists is reused: it is looked up by
                                    // name among the top-level folders (empty parent id), so
                                    // running the same path twice yields the existing ids.
                                    if (strLine.IndexOf("A folder with the specified name already exists") != -1)
                                    {
                                        Microsoft.Graph.Models.MailFolder? existingFolder = FindFolderOut(strLastDir, "");
                                        if (existingFolder != null)
                                        {
                                            result = existingFolder;
                                        }
                                    }
                                    else if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                                        strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                                        strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                                        strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                                    {
                                        // Without a new token no level can be made, so the
                                        // method gives up with an empty id.
                                        if (RefreshOTar() == false)
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 007");
                                            return string.Empty;
                                        }

                                        try
                                        {
                                            // The retry uses the client that RefreshOTar rebuilt
                                            // with the new token. It is attempted once; a duplicate
                                            // name is looked up as above, other failures leave null.
                                            result = Constants.graphClientTar.Me.MailFolders.PostAsync(mailFolderLevel0).GetAwaiter().GetResult();
                                        }
                                        catch (System.Exception ex2)
                                        {
                                            string strLine2 = string.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                                            if (strLine2.IndexOf("A folder with the specified name already exists") != -1)
                                            {
                                                result = FindFolderOut(strLastDir, "");
                                            }
                                        }
                                    }
                                }

                                // result stays null in several cases: the duplicate lookup found
                                // nothing, the error matched none of the phrases, or the retry
                                // failed for a reason other than a duplicate. In each case the
                                // method stops with an empty id instead of going on without a
                                // parent.
                                if (result != null)
                                {
                                    // This id becomes the parent for the next segment's post.
                                    strRetDirID = result.Id;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                string strLine = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strLine + " in DL.CFO.001");
                                // A second, name-based lookup is used if something outside the
                                // inner handler throws with a duplicate name; any other failure
                                // ends the method with an empty id, so no child is posted under a
                                // wrong parent.
                                if (strLine.Contains("A folder with the specified name already exists"))
                                {
                                    try
                                    {
                                        strRetDirID = GetFolderID(strLastDir, strRetDirID);
                                    }
                                    catch { };
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                        }
						else
						{
                            // After the first level, each segment is created as a child of the
                            // folder whose id is in strRetDirID.
                            strLastDir = strCutPart;

                            Microsoft.Graph.Models.MailFolder mailFolderLevel1 = new Microsoft.Graph.Models.MailFolder
                            {
                                DisplayName = strLastDir,
                                IsHidden = false,
                            };

                            try
                            {
                                Microsoft.Graph.Models.MailFolder? result = null;
                                try
                                {
                                    // The post goes to the ChildFolders collection of the parent
                                    // id, so the new folder is nested one level below the previous
                                    // one.
                                    result = Constants.graphClientTar.Me.MailFolders[strRetDirID].ChildFolders.PostAsync(mailFolderLevel1).GetAwaiter().GetResult();
                                }
                                catch (System.Exception ex)
                                {
                                    string strLine = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                                    if (strLine.IndexOf("A folder with the specified name already exists") != -1)
                                    {
                                        // The lookup is scoped to the current parent, so a folder
                                        // with the same name under a different parent is not
                                        // picked up.
                                        Microsoft.Graph.Models.MailFolder? existingFolder = FindFolderOut(strLastDir, strRetDirID);
                                        if (existingFolder != null)
                                        {
                                            result = existingFolder;
                                        }
                                    }
                                    else if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                                        strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                                        strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                                        strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                                    {
                                        // A failed refresh ends the whole path with an empty id,
                                        // as at the top level.
                                        if (RefreshOTar() == false)
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 008");
                                            return string.Empty;
                                        }

                                        try
                                        {
                                            result = Constants.graphClientTar.Me.MailFolders[strRetDirID].ChildFolders.PostAsync(mailFolderLevel1).GetAwaiter().GetResult();
                                        }
                                        catch (System.Exception ex2)
                                        {
                                            string strLine2 = string.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                                            if (strLine2.IndexOf("A folder with the specified name already exists") != -1)
                                            {
                                                result = FindFolderOut(strLastDir, strRetDirID);
                                            }
                                        }
                                    }
                                }

                                // As at the top level, a null result ends the method with an empty
                                // id, and a found or created folder moves strRetDirID one level
                                // deeper.
                                if (result != null)
                                {
                                    strRetDirID = result.Id;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                string strLine = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strLine + " in DL.CFO.002");
                                if (strLine.Contains("A folder with the specified name already exists"))
                                {
                                    try
                                    {
                                        strRetDirID = GetFolderID(strLastDir, strRetDirID);
                                    }
                                    catch
                                    {
                                    };
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                        }

                        // This drops the handled segment and its slash. For "Work/Projects/Alpha",
                        // lenInd is 4, so Remove(0, 5) leaves "Projects/Alpha".
                        strDirTmp = strDirTmp.Remove(0, lenInd + 1);

                    }
                    else
                    {                  // last piece of dir string
						// No slash is left, so strDirTmp is the last segment. If no earlier level
						// was handled, the path had no slash at all and this single name is made
						// at the top level.
						if (strLastDir.Length <= 0)
						{
                            strLastDir = strDirTmp;

                            Microsoft.Graph.Models.MailFolder mailFolderLevel0 = new Microsoft.Graph.Models.MailFolder
                            {
                                DisplayName = strLastDir,
                                IsHidden = false,
                            };

                            try
                            {
                                Microsoft.Graph.Models.MailFolder? result = null;
                                try
                                {
                                    result = Constants.graphClientTar.Me.MailFolders.PostAsync(mailFolderLevel0).GetAwaiter().GetResult();
                                }
                                catch (System.Exception ex)
                                {
                                    string strLine = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                                    if (strLine.IndexOf("A folder with the specified name already exists") != -1)
                                    {
                                        Microsoft.Graph.Models.MailFolder? existingFolder = FindFolderOut(strLastDir, "");
                                        if (existingFolder != null)
                                        {
                                            result = existingFolder;
                                        }
                                    }
                                    else if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                                        strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                                        strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                                        strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                                    {
                                        if (RefreshOTar() == false)
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 009");
                                            return string.Empty;
                                        }

                                        try
                                        {
                                            result = Constants.graphClientTar.Me.MailFolders.PostAsync(mailFolderLevel0).GetAwaiter().GetResult();
                                        }
                                        catch (System.Exception ex2)
                                        {
                                            string strLine2 = string.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                                            if (strLine2.IndexOf("A folder with the specified name already exists") != -1)
                                            {
                                                result = FindFolderOut(strLastDir, "");
                                            }
                                        }
                                    }
                                }

                                if (result != null)
                                {
                                    strRetDirID = result.Id;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                                // The last level has been handled, so the loop ends and
                                // strRetDirID is returned.
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                // Nothing after the id assignment in the try can throw, so
                                // strRetDirID is still empty when this catch runs.
                                string strLine = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strLine + " in DL.CFO.003");
                                if (strLine.Contains("A folder with the specified name already exists"))
                                {
                                    try
                                    {
                                        strRetDirID = GetFolderID(strLastDir, strRetDirID);
                                    }
                                    catch { };
                                }
                                // This catch breaks instead of returning. Any error other than a
                                // duplicate name therefore still yields an empty id, because
                                // strRetDirID was never set.
                                break;
                            }
                        }
						else
						{
                            // This is the final segment of a path with at least one slash, posted
                            // under the folder made or found for the previous segment.
                            strLastDir = strDirTmp;

                            Microsoft.Graph.Models.MailFolder mailFolderLevel1 = new Microsoft.Graph.Models.MailFolder
                            {
                                DisplayName = strLastDir,
                                IsHidden = false,
                            };

                            try
                            {
                                Microsoft.Graph.Models.MailFolder? result = null;
                                try
                                {
                                    // This is the same child post as for middle levels. The id set
                                    // from its result is what the method returns.
                                    result = Constants.graphClientTar.Me.MailFolders[strRetDirID].ChildFolders.PostAsync(mailFolderLevel1).GetAwaiter().GetResult();
                                }
                                catch (System.Exception ex)
                                {
                                    string strLine = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                                    if (strLine.IndexOf("A folder with the specified name already exists") != -1)
                                    {
                                        // The duplicate lookup again searches only the children of
                                        // the current parent.
                                        Microsoft.Graph.Models.MailFolder? existingFolder = FindFolderOut(strLastDir, strRetDirID);
                                        if (existingFolder != null)
                                        {
                                            result = existingFolder;
                                        }
                                    }
                                    else if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                                        strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                                        strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                                        strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                                    {
                                        if (RefreshOTar() == false)
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 0010");
                                            return string.Empty;
                                        }

                                        try
                                        {
                                            result = Constants.graphClientTar.Me.MailFolders[strRetDirID].ChildFolders.PostAsync(mailFolderLevel1).GetAwaiter().GetResult();
                                        }
                                        catch (System.Exception ex2)
                                        {
                                            string strLine2 = string.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                                            if (strLine2.IndexOf("A folder with the specified name already exists") != -1)
                                            {
                                                result = FindFolderOut(strLastDir, strRetDirID);
                                            }
                                        }
                                    }
                                }

                                // The deepest level's id, from a post or a lookup, is stored here
                                // and then returned after the break below.
                                if (result != null)
                                {
                                    strRetDirID = result.Id;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                // This catch covers throws outside the inner handler. A duplicate
                                // name falls back to GetFolderID under the same parent, and every
                                // other error returns an empty id.
                                string strLine = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strLine + " in DL.CFO.004");
                                if (strLine.Contains("A folder with the specified name already exists"))
                                {
                                    try
                                    {
                                        strRetDirID = GetFolderID(strLastDir, strRetDirID);
                                    }
                                    catch
                                    {
                                    };
                                }
                                else
                                {
                                    return string.Empty;
                                }
                                break;
                            }
                        }
					}
				}     // while
			}
			catch (System.Exception ex)
			{
				// The outer catch covers failures of the path parsing itself. For example, a null
				// dir makes IndexOf throw, and the method returns an empty id.
				string strLine = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strLine + " in DL.CFO.005");
				return string.Empty;
			}

			// On success this is the id of the deepest folder in the path. Callers treat an empty
			// string as failure.
			return strRetDirID;

		}

		//*********************************************************************************
		public string GetFolderID(string FolderName, string RootID)
		{
			// An empty RootID means the mailbox's top-level folders are searched, and any other
			// value means the children of that folder are searched. The first case-insensitive
			// name match returns its id. No match, or any error (including a null RootID, whose
			// Length throws), gives an empty string.
			try
			{
                if (RootID.Length <= 0)
				{
                    Microsoft.Graph.Models.MailFolderCollectionResponse? folderCollection = Constants.graphClientTar.Me.MailFolders.GetAsync((requestConfiguration) =>
                    {
                        // Pages hold at most 25 folders. Folders beyond the first page are reached
                        // through the next links followed below.
                        requestConfiguration.QueryParameters.Top = 25;
                    }).Result;

                    // The search stops at a page without a folder list, at a page without a next
                    // link, or at the first match.
                    while (folderCollection.Value != null)
                    {
                        for (int i = 0; i < folderCollection.Value.Count; i++)
                        {
                            Microsoft.Graph.Models.MailFolder folder = folderCollection.Value[i];
                            // Both names are lowered before comparing, so "Work" matches "WORK".
                            // ToLower uses the current culture.
                            if (folder.DisplayName.ToLower() == FolderName.ToLower())
                            {
                                return folder.Id;
                            }
                        }
                        if (string.IsNullOrEmpty(folderCollection.OdataNextLink))
                        {
                            break;
                        }
                        // WithUrl requests the exact next-page link the server returned. .Result
                        // wraps a request failure in an AggregateException, which the general
                        // catch handles.
                        folderCollection = Constants.graphClientTar.Me.MailFolders.WithUrl(folderCollection.OdataNextLink).GetAsync().Result;
                    }
                }
                else
				{
                    Microsoft.Graph.Models.MailFolderCollectionResponse? folderCollection = Constants.graphClientTar.Me.MailFolders[RootID].ChildFolders.GetAsync((requestConfiguration) =>
                    {
                        requestConfiguration.QueryParameters.Top = 25;
                    }).Result;

                    while (folderCollection.Value != null)
                    {
                        for (int i = 0; i < folderCollection.Value.Count; i++)
                        {
                            Microsoft.Graph.Models.MailFolder folder = folderCollection.Value[i];
                            if (folder.DisplayName.ToLower() == FolderName.ToLower())
                            {
                                return folder.Id;
                            }
                        }
                        if (string.IsNullOrEmpty(folderCollection.OdataNextLink))
                        {
                            break;
                        }
                        // Child pages are followed in the same way, using the next link from the
                        // previous child page.
                        folderCollection = Constants.graphClientTar.Me.MailFolders[RootID].ChildFolders.WithUrl(folderCollection.OdataNextLink).GetAsync().Result;
                    }
                }
            }
			catch (System.Exception ex)
			{
				string strLine = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strLine + " in DL.GFID.001");
			}

			// This is reached both when no page holds the name and after a logged exception.
			return string.Empty;
		}

		//********************************************************************************
		public Microsoft.Graph.Models.MailFolder? FindFolderOut(string dir, string folderID)
		{		
			// An empty folderID selects the top-level folders, and any other value selects the
			// children of that folder. The method returns the matching folder object, from which
			// callers read the Id.
			if (folderID == "")              // root path
			{
                Microsoft.Graph.Models.MailFolderCollectionResponse? folderCollection = null;
                try
                {
                    // The first page is read with up to 25 folders. .Result blocks, and the
                    // exception text it throws still contains the inner request error, so the
                    // phrase checks below work on it.
                    folderCollection = Constants.graphClientTar.Me.MailFolders.GetAsync((requestConfiguration) =>
                    {
                        requestConfiguration.QueryParameters.Top = 25;
                    }).Result;
                }
                catch (System.Exception ex)
                {
                    string strLine = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                    // Connection, request and token errors get one refresh and one retry of the
                    // first page. Any other error leaves folderCollection null, so the scan below
                    // is skipped and null is returned.
                    if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                        strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                        strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                        strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                    {
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0011");
                            return null;
                        }

                        try
                        {
                            // This retry uses Constants.graphClientTar, which RefreshOTar has just
                            // rebuilt with the new token.
                            folderCollection = Constants.graphClientTar.Me.MailFolders.GetAsync((requestConfiguration) =>
                            {
                                requestConfiguration.QueryParameters.Top = 25;
                            }).Result;
                        }
                        catch (System.Exception ex2)
                        {
                            // A failed retry is only logged. folderCollection stays null, and the
                            // search returns null.
                            string strLine2 = string.Format("{0} exception caught", ex2);
                            Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                        }
                    }

                }
                // Top-level pages are scanned until a match is found or there is no next link; a
                // first page that could not be fetched gives null.
                while (folderCollection?.Value != null)
                {
                    // Each folder on the current page is compared by lowered name, and the first
                    // match is returned at once.
                    for (int i = 0; i < folderCollection.Value.Count; i++)
                    {
						foreach (Microsoft.Graph.Models.MailFolder folder1 in folderCollection.Value)
						{
							if (dir.ToLower() == folder1.DisplayName.ToLower())
							{
								return folder1;
							}
						}
                    }
                    // A page without a next link is the last one, so the search ends without a
                    // match.
                    if (string.IsNullOrEmpty(folderCollection.OdataNextLink))
                    {
                        break;
                    }
                    try
                    {
                        // The next page replaces the current one, and its folders are scanned in
                        // the next pass of the loop.
                        folderCollection = Constants.graphClientTar.Me.MailFolders.WithUrl(folderCollection.OdataNextLink).GetAsync().Result;
                    }
                    catch (System.Exception ex)
                    {
                        string strLine = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strLine + " in VC.2.01010981");
                        // Later pages are retried only for token errors. Timeouts and other
                        // request errors on a next link end the search with null.
                        if (strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                            strLine.IndexOf("the token is expired", 0) != -1 || strLine.IndexOf("JWT is not well formed", 0) != -1)
                        {
                            if (RefreshOTar() == false)
                            {
                                Log.WriteErrorLog("Token Refresh failed 0012");
                                break;
                            }

                            try
                            {
                                folderCollection = Constants.graphClientTar.Me.MailFolders.WithUrl(folderCollection.OdataNextLink).GetAsync().Result;
                            }
                            catch (System.Exception ex2)
                            {
                                string strLine2 = string.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strLine2 + " in VC.2.01010981");
                                break;
                            }
                            continue;
                        }
						// A page fetched by the retry is scanned by the next pass of the loop.
						// Other errors, a failed refresh or a failed retry end the search.
						break;
                    }
                }

                return null;
            }

			// sub folder
            Microsoft.Graph.Models.MailFolderCollectionResponse? childFolderCollection = null;
            // This is the child search. It reads the first page of the given folder's children in
            // the same way as the top-level search.
            try
            {
                childFolderCollection = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.GetAsync((requestConfiguration) =>
                {
                    requestConfiguration.QueryParameters.Top = 25;
                }).Result;
            }
            catch (System.Exception ex)
            {
                string strLine = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strLine + " in Dl.CFO.00110");
                if (strLine.IndexOf("Connection timed out", 0) != -1 || strLine.IndexOf("The OData request is not supported.", 0) != -1 || strLine.IndexOf("HttpRequestException", 0) != -1 ||
                    strLine.IndexOf("TaskCanceledException", 0) != -1 || strLine.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                    strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                    strLine.IndexOf("JWT is not well formed", 0) != -1 || strLine.IndexOf("the token is expired", 0) != -1)
                {
                    // As in the top-level case, a failed refresh gives null without a retry.
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0013");
                        return null;
                    }

                    try
                    {
                        childFolderCollection = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.GetAsync((requestConfiguration) =>
                        {
                            requestConfiguration.QueryParameters.Top = 25;
                        }).Result;
                    }
                    catch (System.Exception ex2)
                    {
                        string strLine2 = string.Format("{0} exception caught", ex2);
                        Log.WriteErrorLog(" " + strLine2 + " in DL.CFO.00111");
                        // Unlike the top-level path, a failed retry returns null at once.
                        return null;
                    }
                }
				else
				{
                    // Errors that match none of the phrases also return null at once, so the scan
                    // below only runs after a successful first fetch.
                    return null;
                }

            }

            // The scan ends at a page without a folder list, at a page without a next link, or at
            // the first match.
            while (childFolderCollection.Value != null)
            {
                for (int i = 0; i < childFolderCollection.Value.Count; i++)
                {
					foreach (Microsoft.Graph.Models.MailFolder folder1 in childFolderCollection.Value)
					{
						if (dir.ToLower() == folder1.DisplayName.ToLower())
						{
							return folder1;
						}
					}
                }
                if (string.IsNullOrEmpty(childFolderCollection.OdataNextLink))
                {
                    break;
                }
                try
                {
                    // The next page of children comes from the server's next link, and only token
                    // errors are retried below.
                    childFolderCollection = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.WithUrl(childFolderCollection.OdataNextLink).GetAsync().Result;
                }
                catch (System.Exception ex)
                {
                    string strLine = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strLine + " in VC.2.01010981");
                    if (strLine.IndexOf("InvalidAuthenticationToken", 0) != -1 || strLine.IndexOf("IDX14100", 0) != -1 ||
                        strLine.IndexOf("the token is expired", 0) != -1 || strLine.IndexOf("JWT is not well formed", 0) != -1)
                    {
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0014");
                            break;
                        }

                        try
                        {
                            childFolderCollection = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.WithUrl(childFolderCollection.OdataNextLink).GetAsync().Result;
                        }
                        catch (System.Exception ex2)
                        {
                            string strLine2 = string.Format("{0} exception caught", ex2);
                            Log.WriteErrorLog(" " + strLine2 + " in VC.2.01010981");
                            break;
                        }
                        // After a successful retry, the loop goes back and scans the page just
                        // fetched.
                        continue;
                    }
                    break;
                }
            }

            // No child folder with that name was found on any page that was read.
            return null;
        }


		public bool RefreshOTar()
		{
			// The flag is reset first, so the wait below depends on this refresh and not on a
			// value of 1 left by an earlier sign-in or refresh.
			Constants.iAsyncThreadRet = 0;

			try
			{
				// RefreshGraphTarToken handles its own errors and sets the flag to 1 when it
				// returns. The catch here only stops a throw from leaving this method.
				RefreshGraphTarToken("");
			}
			catch { };

			// The calling thread is blocked in 100 ms steps until the flag becomes nonzero.
			while (Constants.iAsyncThreadRet == 0)
			{
				Thread.Sleep(100);
			}

			// Reads the token stored in Constants.resultTar after the refresh. A missing result or
			// a null token is treated as a failed refresh.
			if (Constants.resultTar?.AccessToken == null)
			{
				// Callers treat false as the end of their work: CreateFolderOut returns an empty
				// id, and FindFolderOut returns null or stops paging.
				return false;
			}
			else
			{
				// The client is rebuilt from the new token. Callers read Constants.graphClientTar
				// again after this, so their retry goes out with the refreshed token.
				CreateMSGraphObjTar();
				return true;
			}
		}


        // *************************************************************************
        public void RefreshGraphTarToken(string strUserEmailAdd)
        {
            // The refresh goes through the provider stored by Tab2Graph_Login. If no sign-in has
            // run, Constants.tokenProviderTar is null, and the call below throws into the catch.
            try
            {
                AccessParameters parameters = new AccessParameters();

                parameters.TenantId = Constants.DT;
                parameters.ClientId = Constants.DC;
                parameters.ClientSecret = Constants.TC;
                parameters.UserId = "";                                 // do not delete

                // The refreshed token is not taken from this call's result. RefreshOTar reads it
                // afterwards from Constants.resultTar.
                var task = Constants.tokenProviderTar.GetRefreshAccessToken();
            }
            catch (Exception ex)
            {
                string strLine = string.Format("{0} exception caught", ex);

                // The error is only logged and not rethrown, so control still reaches the flag
                // below.
                Log.WriteErrorLog(" " + strLine + " in DL.RGTT.001");
            }

            // The flag is set to 1 whether the refresh call returned or threw into the catch. This
            // ends the wait loop in RefreshOTar.
            Constants.iAsyncThreadRet = 1;
        }


	}
}
