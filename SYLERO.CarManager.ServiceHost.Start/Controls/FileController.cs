/*
 * Accepts a token-checked multipart upload and lets MultipartFormDataStreamProvider write each
 * file part into the App_Data folder under the current directory. It then renames each stored part
 * to the client's file name. It returns a map from that name to the file's final path.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Threading.Tasks;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 此示例只支持非iis承载web服务
    /// </summary>
    public class FileController : ApiController
    {


        [HttpPost]
        public async Task<Dictionary<string, string>> UpFile(int id = 0, string token = null)//上传
        {
            // An invalid token ends the request with 401 before anything is read or written.
            if (!Session.Instance.CheckeToken(token))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized));
            }

            //1.检测是否是mime类型
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType));
            }
            // Maps each cleaned client file name to its final path, so a name repeated in one
            // request keeps a single entry.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            //2.创建文件存放路径          
            string root = CommonHelper.Instance.GetCurrentDirectory() + "App_Data";
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }
            //3.开始文件获取
            MultipartFormDataStreamProvider provider = new MultipartFormDataStreamProvider(root);
            try
            {
                await Request.Content.ReadAsMultipartAsync(provider);
                foreach (var item in provider.BodyPartFileNames)
                {
                    Trace.WriteLine(item.Key);
                    Trace.WriteLine("Server file path: " + item.Value);
                    // Key holds the client file name, possibly quoted and with a path; for
                    // example, "C:\docs\a.txt" with quotes becomes a.txt.
                    string fileName = Path.GetFileName((item.Key ?? "").Trim('"'));
                    DirectoryInfo di = new DirectoryInfo(root);
                    foreach (var fi in di.GetFiles())
                    {
                        // Value is the provider's generated path, and stripping the root prefix
                        // leaves the bare name used to find the stored file in the folder.
                        if (item.Value.Replace(root + Path.DirectorySeparatorChar, "") == fi.Name)
                        {
                            string target = root + "\\" + fileName;
                            // An earlier file with the same name is deleted so the move can take
                            // its place.
                            if (File.Exists(target))
                            {
                                File.Delete(target);
                            }
                            fi.MoveTo(target);
                            dic[fileName] = target;
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dic;
        }
    }
}
