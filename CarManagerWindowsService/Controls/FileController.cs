/*
 * Receives multipart file uploads after a token check. The parts are saved into an App_Data folder
 * under the current directory, and each saved file is renamed to the name the client sent. The
 * action returns a map from each file name to its final path.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    public class FileController : ApiController
    {
        [HttpPost]
        public async Task<Dictionary<string, string>> UpFile(int id = 0, string token = null)
        {
            // This action reports an invalid token as HTTP 401 by throwing, not with a
            // CustomResult like the other controllers.
            if (!Session.Instance.CheckeToken(token))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized));
            }

            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType));
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            string root = CommonHelper.Instance.GetCurrentDirectory() + "App_Data";
            if (!System.IO.Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }
            
            // The provider writes each file part into root under a generated name.
            // BodyPartFileNames then maps the client's quoted file name to that saved path.
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                // Read the form data and return an async task.
                await Request.Content.ReadAsMultipartAsync(provider);

                // Rename each uploaded file to its original file name.
                foreach (var file in provider.BodyPartFileNames)
                {
                    Trace.WriteLine(file.Key);
                    Trace.WriteLine("Server file path: " + file.Value);
                    DirectoryInfo dir = new DirectoryInfo(root);
                    var files = dir.GetFiles();
                    foreach (FileInfo f in files)
                    {
                        // The saved file is found by removing the root prefix from its path and
                        // comparing what remains with each directory entry's name.
                        if (file.Value.Replace(root + Path.DirectorySeparatorChar, "").ToString() == f.Name)
                        {
                            // Quotes are trimmed from the client name, and Path.GetFileName drops
                            // any directory part of it. An existing file with that name is deleted
                            // first so MoveTo can take its place, which means a later upload
                            // replaces an earlier one of the same name.
                            string fileName = Path.GetFileName(file.Key.Trim('"'));
                            string target = root + "\\" + fileName;
                            if (File.Exists(target))
                            {
                                File.Delete(target);
                            }
                            f.MoveTo(target);
                            dic[fileName] = target;
                        }
                    }
                    
                }
                return dic;    
            }
            catch (System.Exception e)
            {
                throw;
            }
                
        }
    }
}
