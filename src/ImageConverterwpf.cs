/*
 * Converts WPF BitmapImage objects to and from byte arrays, Base64 text and System.Drawing
 * bitmaps, and compares two images by their encoded bytes. Most methods catch exceptions, log them
 * through GlobalObjects.AppLogger and return null or false instead of throwing. BufferFromImage
 * and Base64StringToImage have no catch. imageToByteArray encodes as JPEG, and IsEqualImage builds
 * on it, so comparisons look at re-encoded output rather than the bytes an image was loaded from.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using LorneLio.Base;
using System.Runtime.CompilerServices;

public class ImageConverterwpf {

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ImageConverterwpf() {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] imageToByteArray(BitmapImage imageIn) {
        MemoryStream ms = null;
        try {
            // Wraps the image in a single frame and encodes it as JPEG, so the result is lossy and
            // differs from the image's source bytes. Any failure is logged and yields null.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imageIn));
            ms = new MemoryStream();
            encoder.Save(ms);
            return ms.ToArray();
        } catch (Exception e) {
            GlobalObjects.AppLogger.LogException("BufferFromImage", e);
            return null;
        }

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BitmapImage byteArrayToImage(byte[] byteArrayIn) {
        MemoryStream ms = null;
        BitmapImage returnImage  = null;
        try {
            // Null or empty input returns null without logging anything.
            if (byteArrayIn == null || byteArrayIn.Length == 0)
                return null;
            returnImage = new BitmapImage();
            using (ms = new MemoryStream(byteArrayIn)) {
                ms.Position = 0;
                returnImage.BeginInit();
                returnImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad decodes the whole stream during EndInit, which lets the using block
                // dispose the stream right afterwards. Freeze then makes the image read-only so it
                // can be shared across threads.
                returnImage.CacheOption = BitmapCacheOption.OnLoad;
                returnImage.UriSource = null;
                returnImage.StreamSource = ms;
                returnImage.EndInit();
            }
            returnImage.Freeze();
            return returnImage;
        } catch (Exception e) {
            GlobalObjects.AppLogger.LogException("BufferFromImage", e);
            return null;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsEqualImage(BitmapImage objImage1, BitmapImage objImage2) {
        byte[] image1bytes = null;
        byte[] image2bytes = null;
        try {
            image1bytes = imageToByteArray(objImage1);
            image2bytes = imageToByteArray(objImage2);
            // If either encoding failed, its array is null and this access throws, and the catch
            // returns false. Two images match only when their JPEG encodings have the same length
            // and identical bytes.
            if (image1bytes.Length != image2bytes.Length) {
                return false;
            }
            for (long i = 0; i < image1bytes.Length; i++) {
                if (image1bytes[i] != image2bytes[i]) {
                    return false;
                }
            }
            return true;
        } catch (Exception e) {
            GlobalObjects.AppLogger.LogException("IsEqualImage", e);
            return false;
        }

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BitmapImage GetImage(bool p) {
        try {
            return new BitmapImage();
        } catch (Exception e) {
            GlobalObjects.AppLogger.LogException("GetImage ", e);
            return null;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] BufferFromImage(BitmapImage imageSource) {
        // Returns the raw bytes of the stream the image was created from, with no re-encoding. It
        // returns null when the image has no StreamSource or that stream is empty.
        Stream streamBitmap = imageSource.StreamSource;
        byte[] bufferBitmap = null;

        if (streamBitmap != null && streamBitmap.Length > 0) {
            using (BinaryReader br = new BinaryReader(streamBitmap)) {
                bufferBitmap = br.ReadBytes((int)streamBitmap.Length);
            }
        }
        return bufferBitmap;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BitmapImage ConvertBitMapToBitmapImage(Bitmap objBitmap) {
        MemoryStream strmImg = new MemoryStream();
        BitmapImage myBitmapImage = new BitmapImage();

        try {
            // Round-trips through PNG, so the pixels stay lossless and transparency is kept. The
            // copied MemoryStream stays referenced by the image, since no OnLoad cache is set
            // here.
            objBitmap.Save(strmImg, System.Drawing.Imaging.ImageFormat.Png);
            myBitmapImage.BeginInit();
            myBitmapImage.StreamSource = new MemoryStream(strmImg.ToArray());
            myBitmapImage.EndInit();
        } catch (Exception es) {
            GlobalObjects.AppLogger.LogException("ConvertBitMapToBitmapImage", es);
            return null;
        }
        return myBitmapImage;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BitmapImage Base64StringToImage(string base64EncodedImage) {
        // Strips only a PNG data-URI prefix. Other data: types keep their prefix, so
        // FromBase64String throws for them; this method has no catch.
        if (base64EncodedImage.StartsWith("data:")) {
            base64EncodedImage = base64EncodedImage.Replace("data:image/png;base64,", "");
        }
        byte[] binaryData = Convert.FromBase64String(base64EncodedImage);
        BitmapImage bi = new BitmapImage();
        using (var ms = new MemoryStream(binaryData)) {
            bi.BeginInit();
            // As in byteArrayToImage, loading on EndInit keeps the image usable after the stream
            // is disposed.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.StreamSource = ms;
            bi.EndInit();
        }
        return bi;
    }
}
