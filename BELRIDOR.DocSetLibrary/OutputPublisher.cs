/*
 * Uploads the final output files either to an FTP server or to a submission server, then records
 * on the output file where, when and how it was published, and saves it. Settings come from
 * properties set before Publish is called. Target is used when set, and OptionsFile is the
 * fallback when Target is null. The FTP path rebuilds the local folder layout under Folder,
 * creates remote folders parent-first, and logs each uploaded URL. The submission path builds a
 * distribution list and makes its service calls in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class OutputPublisher : ResponderController
    {
        public TargetProjectItem Target { get; set; }
        
        public ImportOptionsFile OptionsFile { get; set; }

        public PublishMethod Method { get; set; }
        public string Folder { get; set; }
        public string Server { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Keys are remote folder paths already handled during the current FTP upload, and the
        /// values are unused. The dictionary is reset at the start of each FTP upload.
        /// </summary>
        public Dictionary<string, string> CreatedRemoteFolders { get; set; }

        /// <summary>
        /// Publish replaces this with a new list on each call, and only the FTP path adds to it.
        /// </summary>
        public IUrlList UploadedFiles { get; set; }

        /// <summary>
        /// Like TargetType and OutputFile below, this reads from Target when it is set and
        /// otherwise from OptionsFile, so at least one of the two must be non-null.
        /// </summary>
        public string SubmissionServer
        {
            get
            {
                if (Target != null)
                    return Target.SubmissionServer;

                return OptionsFile.SubmissionServer;
            }
        }

        public TargetType TargetType
        {
            get
            {
                if (Target != null)
                    return Target.TargetType;

                return OptionsFile.OutputType;
            }
        }

        public DocSetTargetOutputFile OutputFile
        {
            get
            {
                DocSetTargetOutputFile file = null;

                if (Target != null)
                    file = Target.OutputFile;
                else
                    file = OptionsFile.LastTargetOutputFile;

                return file;
            }
        }
        
        public OutputPublisher(UIElement owner) : base(owner)
        {
        }

        /// <summary>
        /// The upload runs first. Any exception it throws leaves this method before the output file
        /// is changed or saved, so publish details are written only after a completed upload.
        /// Unsupported methods throw NotImplementedException.
        /// </summary>
        public void Publish()
        {
            UploadedFiles = new IUrlList();
            DocSetTargetOutputFile file = OutputFile;

            if (Method == PublishMethod.FTP)
            {
                PublishToFTPServer();
                file.PublishTarget = Server;
            }
            else if (Method == PublishMethod.SubmissionServer)
            {
                PublishToSubmissionServer();
                file.PublishTarget = SubmissionServer;
            }
            else
                throw new NotImplementedException();

            // The link is built from Target, the submission server and the document-set id,
            // whichever publish method ran.
            file.PublishLink = TargetProjectItem.GetPublishLink(Target, SubmissionServer, OutputFile.DocSetId);
            file.PublishDate = DateTime.Now;
            file.PublishMethod = this.Method;
            file.Save();
        }

        private void PublishToSubmissionServer()
        {
            // Target types that cannot go to a submission server are rejected before any list is
            // built.
            if (!TargetType.IsSubmissonServerCandidate())
                throw new NotSupportedException();

            DistributionListFile list = new DistributionListFile();
            
            list.DocSetId                       = this.OutputFile.DocSetId;
            list.DocSetExpirationDate           = this.OutputFile.DocSetExpirationDate;
            list.DocSetType                     = TargetType.GetDocSetType();

            list.DocSetPublishedLink            = TargetProjectItem.GetPublishLink(Target, SubmissionServer, OutputFile.DocSetId);

            // With a Target, participants come from the optional linked list plus the target's own
            // addresses. Without one, only the friendly name is taken from the options file.
            if (Target != null)
            {
                if (Target.ParticipantListLink != null)
                    list.Load(Target.ParticipantListLink);

                list.AppendEmailAddresses(Target.ParticipantList);
                list.DocSetFriendlyName             = Target.Name;
                list.UseFixedSet                    = Target.UseFixedParticipantList;
            }
            else
            {
                list.DocSetFriendlyName = OptionsFile.OutputName;
            }
            

            // The calls run in this order: participants first, then the output files, then the
            // email to participants, all keyed by the same document-set id.
            SubmissionServiceClient client = new SubmissionServiceClient(SubmissionServer);
            client.SetParticipants(list);
            client.PublishSurvey(OutputFile.DocSetId, OutputFile.FinalOutputFiles);
            client.EmailParticipants(OutputFile.DocSetId);
        }

        private void PublishToFTPServer()
        {
            IUrlList files = OutputFile.FinalOutputFiles;
            this.CreatedRemoteFolders = new Dictionary<string, string>();
            IUrl baseFolder = new Url(Folder);
            IUrl inputFolder = null;

            // The input folder is the root that each file path is made relative to. Without a
            // Target, the folder of the first listed file serves as that root.
            if (Target != null)
                inputFolder = Target.OutputFolder;
            else
                inputFolder = files[0].ToFolder(); ;

            foreach (IUrl file in files)
            {
                IUrl relFile = file.ToRelative(inputFolder);  // the path in the local folder structure
                // The relative path is placed under Folder, so the local tree is reproduced on the
                // server.
                IUrl url = new Url(baseFolder, relFile);
                IUrl dir = url.ToFolder();

                // Remote directories must exist before a file is uploaded into them.
                CreateFolders(dir);

                string ftpUrl = "ftp://" + Server + "/" + url.ToFileSystemPath();
                var request = (FtpWebRequest)WebRequest.Create(ftpUrl);
                
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(UserName, Password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = true;

                // The file is copied in 4096-byte chunks until Read returns zero, which marks the
                // end of the file.
                Stream fileStream = FileSystem.Default.OpenFile(file);
                byte[] buffer = new byte[4096];
                Stream requestStream = request.GetRequestStream();

                int count;

                while (true)
                {
                    count = fileStream.Read(buffer, 0, buffer.Length);

                    if (count == 0)
                        break;

                    requestStream.Write(buffer, 0, count);
                }

                // Closing the request stream completes the upload, and the URL is recorded only
                // after that.
                requestStream.Close();
                fileStream.Close();

                UploadedFiles.Add(url);
            }
        }

        /// <summary>
        /// Recurses to the topmost parent before creating anything, so for a/b/c the folders a, a/b
        /// and a/b/c are handled in that order. Recursion stops at an empty parent. Folders already
        /// recorded are skipped, so files that share folders trigger one request per folder.
        /// </summary>
        private void CreateFolders(IUrl folder)
        {
            IUrl parent = folder.ToFolder();

            if (!parent.IsEmpty)
                CreateFolders(parent);

            if ((!folder.IsEmpty) && (!CreatedRemoteFolders.ContainsKey(folder.ToString())))
            {
                CreateFtpFolder(folder);
                CreatedRemoteFolders[folder.ToString()] = "";
            }
        }

        private void CreateFtpFolder(IUrl rel)
        {
            // This operation throws an exception if the directory exists. However, it doesn't appear that the
            // exception is actually thrown (i.e. it's handled internally). We can check if the folder exists
            // ourselves before we call this method to avoid unnecessary exceptions in the log
            //
            if (DoesFtpFolderExist(rel))
                return;

            FtpWebRequest request = null;
            // The trailing slash marks the path as a directory for the MakeDirectory request.
            string ftpUrl = "ftp://" + Server + "/" + rel.ToString() + "/";

            request = (FtpWebRequest)WebRequest.Create(ftpUrl);
            request.Credentials = new NetworkCredential(UserName, Password);
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.UsePassive = false;
            request.UseBinary = true;
            request.KeepAlive = true;

            // Any exception from this request is caught and ignored, so publishing carries on with
            // the next file.
            try
            {
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Determines whether a folder is already on the ftp server
        /// </summary>
        /// <param name="rel"></param>
        /// <returns></returns>
        private bool DoesFtpFolderExist(IUrl rel)
        {
            // Lists the parent folder rather than the folder itself and checks whether any
            // returned line equals the folder's own path. For folder a/b, it lists a and looks for
            // a/b.
            string ftpFolder = rel.ToFolder().ToFileSystemPath();
            string ftpFile = rel.ToFileSystemPath();
            string ftpUrl = "ftp://" + Server + "/" + ftpFolder;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUrl);

            request.Credentials = new NetworkCredential(UserName, Password);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.UsePassive = false;
            request.UseBinary = true;
            request.KeepAlive = true;

            // Unlike the MakeDirectory call, errors from this listing are not caught and propagate
            // out of Publish.
            WebResponse response = request.GetResponse();

            using (var responseStream = response.GetResponseStream())
            {
                using (var streamReader = new StreamReader(responseStream))
                {
                    string files = streamReader.ReadToEnd();
                    StringList contents = new StringList(files, StringParseMethod.FromLineFeed);

                    return contents.Contains(ftpFile);
                }
            }
        }
    }
}
