/*
 * Captures the current pixels of a SurfaceView into a bitmap, then either saves it as an image in
 * a Pictures subfolder or returns it as JPEG bytes. Both paths capture through GetSurfaceImage,
 * which blocks the caller until PixelCopy finishes on a helper thread. SaveScreenShotAsync checks
 * write permission, then uses a MediaStore insert on API 29 and above or a direct file write plus
 * media scan on older versions. Failures are turned into false or null rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Views;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.ViewModels;
using Xamarin.Essentials;
using Environment = Android.OS.Environment;
using Permissions = Xamarin.Essentials.Permissions;

namespace TelreRex.MobileApp.Droid
{
    public class FileSaveHelper : IFileSaveHelper
    {
        /// <summary>
        /// The subfolder under Pictures used by both save paths.
        /// </summary>
        private string FolderName = "Domination";
        public FileSaveHelper()
        {

        }

        public async Task<bool> SaveScreenShotAsync(string channelName, DateTime date, object control)
        {
            try
            {
                // The "s" format gives a sortable year-month-dayThour:minute:second stamp after
                // "Screenshot_".
                var imageName = string.Format("Screenshot_{0:s}.png", date);

                try
                {

                    // Only a SurfaceView with a holder is captured. Any other control falls
                    // through to return false.
                    if (control is SurfaceView view && view.Holder != null)
                    {
                        // The frame is captured before any permission prompt, so it shows the
                        // surface as it was when the call was made.
                        var bitmapToSave = FileSaveHelper.GetSurfaceImage(view.Width, view.Height, view.Holder.Surface);

                        // With ConfigureAwait(false), the save that follows may run off the UI
                        // thread.
                        var successRequestPermission = await RequestStoragePermissionAsync().ConfigureAwait(false);
                        if (!successRequestPermission)
                            return false;

                        if ((int)Build.VERSION.SdkInt >= 29)
                            return SaveFileVersionMoreQAndroid(imageName, bitmapToSave);

                        return SaveFileVersionManyQAndroid(imageName, bitmapToSave);

                    }
                }
                catch
                {
                    return false;
                }
                return false;


            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Inserts a MediaStore row with the name, MIME type and relative path, then writes a PNG
        /// into the row's output stream. Any null step returns false, and the finally block closes
        /// the stream on every path.
        /// </summary>
        private bool SaveFileVersionMoreQAndroid(string imageName, Bitmap bitmap)
        {
            Stream outputFileStream = null;

            try
            {
                if (MainActivity.CurrentActivity.BaseContext == null)
                    return false;

                if (MediaStore.Images.Media.ExternalContentUri == null)
                    return false;

                var contentResolver = MainActivity.CurrentActivity.BaseContext.ContentResolver;
                if (contentResolver == null)
                    return false;

                var contentValues = new ContentValues();
                contentValues.Put(MediaStore.IMediaColumns.DisplayName, imageName);
                contentValues.Put(MediaStore.IMediaColumns.MimeType, "image/PNG");
                // The RelativePath column exists only from API 29, which is why this path is used
                // only there.
                contentValues.Put(MediaStore.IMediaColumns.RelativePath, Environment.DirectoryPictures + Java.IO.File.Separator + FolderName);

                var imageUri = contentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);

                if (imageUri == null)
                    return false;

                outputFileStream = contentResolver.OpenOutputStream(imageUri);

                if (!bitmap.Compress(Bitmap.CompressFormat.Png, 100, outputFileStream))
                    return false;

                outputFileStream?.Flush();
                return true;
            }
            catch
            {
                outputFileStream?.Close();

                return false;
            }
            finally
            {
                outputFileStream?.Close();
            }

        }

        /// <summary>
        /// For versions before API 29: creates the subfolder in the public Pictures directory if
        /// needed, writes the file, then asks MediaScannerConnection to index it so it shows in the
        /// gallery.
        /// </summary>
        private bool SaveFileVersionManyQAndroid(string imageName, Bitmap bitmap)
        {
            try
            {
                var folder = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures)
                                                            + Java.IO.File.Separator + FolderName);
                if (!folder.Exists())
                    folder.Mkdir();

                var file = new Java.IO.File(folder, imageName + ".png");

                SaveSurfaceImage(file.AbsolutePath, bitmap);

                MediaScannerConnection.ScanFile(MainActivity.CurrentActivity, new string[] {file.ToString()}, 
                    new string[] { file.Name }, null);

            }
            catch
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns the surface as JPEG bytes at quality 100 wrapped in a JpegImage. It returns null
        /// for any other control or any exception.
        /// </summary>
        public JpegImage GetScreenShotAsync(object control)
        {
            try
            {

                if (control is SurfaceView view && view.Holder != null)
                {
                    var imageStream = FileSaveHelper.GetSurfaceImage(view.Width, view.Height, view.Holder.Surface);

                    byte[] data;
                    using (var mem = new MemoryStream())
                    {
                        imageStream.Compress(Bitmap.CompressFormat.Jpeg, 100, mem);
                        data = mem.ToArray();
                    }

                    ConsoleD.WriteLine("SAVE IMAGESOURCE");

                    return new JpegImage(data, true, false);
                }

                return null;
            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// A null surface returns null after the bitmap is allocated. The bitmap has the view's
        /// size, so a zero width or height makes CreateBitmap throw.
        /// </summary>
        public static Bitmap GetSurfaceImage(int width, int height, Surface surface)
        {
            var screen = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            if (surface == null)
                return null;

            var pixelCopyFinishedListener = new OnPixelCopyFinishedListener();
            var thread = new HandlerThread("PixelCopier");
            thread.Start();
            // PixelCopy is asynchronous, so the call waits for the listener before returning the
            // bitmap. A new HandlerThread starts on every call and is quit once the copy ends.
            PixelCopy.Request(surface, screen, pixelCopyFinishedListener, new Handler(thread.Looper));
            // The wait has no timeout, so the calling thread stays blocked until the listener
            // signals.
            pixelCopyFinishedListener.Finished.Wait();
            thread.QuitSafely();
            return screen;
        }


        /// <summary>
        /// Encodes the bitmap as JPEG at quality 100 in memory, then writes the bytes, replacing
        /// any existing file at filePath.
        /// </summary>
        private static void SaveSurfaceImage(string filePath, Bitmap bitmap)
        {
            byte[] data;
            using (var mem = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, mem);
                data = mem.ToArray();
            }
            var file = new Java.IO.File(filePath);
            var fout = new Java.IO.FileOutputStream(file, false);
            fout.Write(data);
            fout.Close();
        }

        private class OnPixelCopyFinishedListener : Java.Lang.Object, PixelCopy.IOnPixelCopyFinishedListener
        {
            public readonly System.Threading.ManualResetEventSlim Finished = new System.Threading.ManualResetEventSlim(false);

            /// <summary>
            /// Sets the event whatever copyResult reports, so the waiting caller resumes after
            /// success or failure alike.
            /// </summary>
            public void OnPixelCopyFinished(int copyResult)
            {
                Finished.Set();
            }
        }

        /// <summary>
        /// Returns at once if WriteExternalStorage is already granted. Otherwise it asks through
        /// Xamarin.Essentials and reports whether the request was granted.
        /// </summary>
        private static async Task<bool> RequestStoragePermissionAsync()
        {
            var activity = MainActivity.CurrentActivity;

            if (activity.CheckSelfPermission(Manifest.Permission.WriteExternalStorage)
                == Android.Content.PM.Permission.Granted)
            {
                return true;
            }

            var status = await Permissions.RequestAsync<Permissions.StorageWrite>().ConfigureAwait(false);
            return status == PermissionStatus.Granted;
        }
    }
}
