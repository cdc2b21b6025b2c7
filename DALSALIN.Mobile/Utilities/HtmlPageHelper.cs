/*
 * Makes sure a copy of the embedded BlankPage.html resource exists in the documents folder and
 * returns its path. Any failure, including a missing resource whose null stream then throws, is
 * sent to telemetry and yields null.
 */
using System.IO;
using System.Reflection;

namespace DALSALIN.Mobile.Utilities
{
    public static class HtmlPageHelper
    {
        public static string GetBlankPageFilePath()
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                var fileName = "BlankPage.html";
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), fileName);

                // An existing file is reused as is, so changes to the embedded page never reach an
                // existing copy.
                if (!File.Exists(path))
                {
                    using (var stream = assembly.GetManifestResourceStream("DALSALIN.Mobile.Resx." + fileName))
                    {
                        stream.Position = 0;

                        using (FileStream destinationStream = new FileStream(path, FileMode.CreateNew))
                        {
                            stream.CopyTo(destinationStream);
                            destinationStream.Flush();
                        }
                    }
                }

                return path;
            }
            catch (System.Exception ex)
            {
                App.Telemetry.Error(ex, typeof(HtmlPageHelper), nameof(GetBlankPageFilePath));
                return null;
            }
        }
    }
}
