// Stand-in for the shop's image server (Global.ImagesUrl): stores uploaded images in the folder
// UploadImages next to the stand-in and serves them back.
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        private const string ImagesFolder = "UploadImages";

        /// <summary>
        /// Stores the posted image (FileName, UserId, ImagesBytes in base64) and answers its path
        /// relative to the image server as a bare JSON string.
        /// </summary>
        [Route("api/UploadImg/UpLoadKindeditorImgStream", false)]
        private object UploadImage(Request request)
        {
            var image = request.Json;
            var path = ImagesFolder + "/" + Path.GetFileName((string)image["UserId"]) + "/" + Path.GetFileName((string)image["FileName"]);
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, image["ImagesBytes"].ToObject<byte[]>());
            return new RawAnswer { Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(path)), ContentType = "application/json; charset=utf-8" };
        }

        [Route(ImagesFolder, false)]
        private object GetImage(Request request)
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, request.Path);
            return new RawAnswer { Body = File.Exists(file) ? File.ReadAllBytes(file) : null, ContentType = "image/" + Path.GetExtension(file).TrimStart('.') };
        }
    }
}
