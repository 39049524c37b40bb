/*
 * Static helpers used by the UI: an ICMP reachability check, loading image files through memory,
 * and converting between images and byte arrays. They also resize bitmaps, draw rounded
 * rectangles, scale control fonts by 72/96, and format sizes, durations and truncated strings. The
 * methods hold no state and do not call each other. Each returns a new object or string, and
 * disposing returned images is left to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace galroTia.Common
{
    public class PublicCommon
    {
        /// <summary>
        /// 测试远程IP是否活动
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool Ping(string ip)
        {
            // The reply must arrive within 100 ms, so a slow but reachable host counts as
            // unreachable.
            int timeout = 100;
            string data = "Test Data!";
            Ping pingSender = new Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;

            byte[] buffer = Encoding.ASCII.GetBytes(data);
            PingReply reply = pingSender.Send(ip, timeout, buffer, options);
            pingSender.Dispose();

            // Only IPStatus.Success gives true; timeouts and unreachable replies all give false.
            if (reply.Status == IPStatus.Success)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 通过[filename]打开图像文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Image OpenImageWithFileStream(string filename)
        {
            // The whole file is read into a byte array and decoded from memory, so the image does
            // not keep the file locked the way Image.FromFile does.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
     
            Byte[] bytes = new Byte[fs.Length];

            int offset = 0;
            int count = 0;

            // Read may return fewer bytes than requested, so the loop keeps reading at the
            // advancing offset until Read returns 0. For example, a 10,000-byte file read as 4,096
            // + 4,096 + 1,808 ends at offset 10,000, followed by one final 0-byte read.
            do
            {
                //偏移量=前一次读取的长度
                //从[偏移量]开始，读取本次循环中可以读取的长度
                count = fs.Read(bytes, offset, bytes.Length - offset);

                //前一次读取的长度 = 这次读取完的时候长度
                offset = offset + count;

            } while (count > 0);

            // The file is closed before decoding, so content that is not an image leaves it closed.
            fs.Close();
            fs.Dispose();
            // The MemoryStream is left open because GDI+ needs the source stream to stay available
            // while the returned Image is in use.
            Image image = Image.FromStream(new MemoryStream(bytes));
            return image;
        }

        /// <summary>
        /// Returns the file's raw bytes using the same read-until-zero loop as
        /// OpenImageWithFileStream, without decoding them; an empty file yields an empty array.
        /// </summary>
        public static byte[] OpenImageWithByte(string filename)
        {
            //load the file
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

            //create a byte array of file stream length
            Byte[] bytes = new Byte[fs.Length];

            int offset = 0;
            int count = 0;
            Array.Clear(bytes, 0, bytes.Length);
            do
            {
                count = fs.Read(bytes, offset, bytes.Length - offset);
                offset = offset + count;

            } while (count > 0);

            //close the opened stream
            fs.Close();
            fs.Dispose();
            return bytes;
        }

        /// <summary>
        /// Copies the image into a new Bitmap and saves that copy in imageFormat, returning the
        /// encoded bytes; a null image returns null instead of throwing.
        /// </summary>
        public static byte[] ImageToBuffer(Image Image, ImageFormat imageFormat)
        {
            if (Image == null)
            {
                return null;
            }
            byte[] Buffer = null;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Bitmap bmp = new Bitmap(Image))
                {
                    bmp.Save(stream, imageFormat);
                    // Save leaves the position at the end of the stream, so it is rewound before
                    // the encoded bytes are copied out.
                    stream.Position = 0;
                    Buffer = new byte[stream.Length];
                    stream.Read(Buffer, 0, Convert.ToInt32(stream.Length));
                    stream.Flush();
                }

            }
            return Buffer;
        }
        //byte to image
        public static Image BufferToImage(Byte[] Buffer)
        {

            // Null or empty input returns null rather than throwing.
            if (Buffer == null || Buffer.Length == 0)
            {
                return null;
            }
            Byte[] bufferClone = null;
            Image image = null;
            Bitmap bmp = null;
            bufferClone = (Byte[])Buffer.Clone();
            try
            {
                MemoryStream ms = new MemoryStream(Buffer);
                ms.Position = 0;
                image = Image.FromStream(ms);
                // Copying the decoded image into a new Bitmap lets both the stream and the decoded
                // image be disposed here; the returned copy no longer depends on the stream.
                bmp = new Bitmap(image);
                ms.Dispose();
                image.Dispose();
            }
            catch
            {
                throw;
            }
            return bmp;
        }

        /// <summary>
        /// 缩放图片到指定大小
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="newW"></param>
        /// <param name="newH"></param>
        /// <returns></returns>
        public static Bitmap KiResizeImage(Bitmap bmp, int newW, int newH)
        {
            try
            {
                // Stretches the whole source onto a newW by newH canvas without keeping the aspect
                // ratio. Any failure, such as a size of zero, returns null.
                Bitmap b = new Bitmap(newW, newH);
                Graphics g = Graphics.FromImage(b);
                
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                
                g.Dispose();
                return b;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 等比缩放缩略图
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="BiggestSize">最大值</param>
        /// <returns></returns>
        public static Bitmap RateResizeImage(Bitmap bmp, int BiggestSize)
        {
            try
            {
                int oldH = bmp.Height;
                int oldW = bmp.Width;
                // rate is height over width; for an 800x600 image it is 600/800 = 0.75.
                decimal rate = (decimal)oldH / (decimal)oldW;

                int newH = 0;
                int newW = 0;

                // Images that fit in a BiggestSize square keep their size. Otherwise the side over
                // the limit, or the longer side when both are over, becomes BiggestSize, and the
                // other side is derived from rate and truncated. For example, 800x600 with
                // BiggestSize 400 reaches the last branch with height not above width, giving
                // width 400 and height 0.75 * 400 = 300.
                if (oldH <= BiggestSize && oldW <= BiggestSize)
                {
                    newH = oldH;
                    newW = oldW;
                }
                else if (oldH > BiggestSize && oldW <= BiggestSize)
                {
                    newH = BiggestSize;
                    newW = (int)((decimal)(BiggestSize) / rate);
                }
                else if (oldH <= BiggestSize && oldW > BiggestSize)
                {
                    newH = (int)(rate * (decimal)BiggestSize);
                    newW = BiggestSize;
                }
                else
                {
                    if (oldH > oldW)
                    {
                        newH = BiggestSize;
                        newW = (int)((decimal)(BiggestSize) / rate);
                    }
                    else
                    {
                        newH = (int)(rate * (decimal)BiggestSize);
                        newW = BiggestSize;
                    }
                }

                Bitmap b = new Bitmap(newW, newH);
                Graphics g = Graphics.FromImage(b);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;//设置高品质插值方式
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);

                g.Dispose();
                return b;
            }
            catch
            {
                // Any failure returns null, including a null bmp or a derived side of 0 that the
                // Bitmap constructor rejects.
                return null;
            }
        }

        //stringtruncat
        public static string StringTruncat(string oldStr, int maxLength, string endWith)
        {
            // A null or empty input returns just endWith, or an empty string when both are null,
            // and never reaches the maxLength check.
            if (string.IsNullOrEmpty(oldStr))
                return oldStr + endWith;
            else
            {
                if (maxLength < 1)
                    throw new Exception("返回的字符串长度必须大于[0] ");

                //如果大于，就截取
                if (oldStr.Length > maxLength)
                {
                    // Only strings longer than maxLength are cut and given endWith, so the result
                    // can exceed maxLength by endWith's length; "abcdef" with maxLength 4 and
                    // "..." gives "abcd...".
                    string newString = oldStr.Substring(0, maxLength);

                    if (string.IsNullOrEmpty(endWith))
                        return newString;
                    else
                        return newString + endWith;

                }
                //小于，或等于，就返回原值
                else
                    return oldStr;
            }
        }
        /// <summary>
        /// byte[] to image 
        /// </summary>
        /// <param name="Bytes">byte[] </param>
        /// <returns>image</returns>
        public static System.Drawing.Bitmap BytesToBitmap(byte[] Bytes)
        {
            //变量
            MemoryStream stream = null;

            try
            {
                // Returning a copy means the result does not depend on the stream. A null array
                // throws ArgumentNullException and undecodable bytes throw ArgumentException, and
                // both are rethrown to the caller.
                stream = new MemoryStream(Bytes);
                // The bitmap read from the stream is only copied, so it is disposed at once.
                using (System.Drawing.Bitmap read = new System.Drawing.Bitmap(stream))
                {
                    return new System.Drawing.Bitmap(read);
                }
            }
            catch (ArgumentNullException e)
            {
                throw e;
            }
            catch (ArgumentException e)
            {
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Decodes only the first lenght bytes of the array. Unlike BytesToBitmap, the returned
        /// Bitmap is built directly on the stream and stays tied to it.
        /// </summary>
        public static System.Drawing.Bitmap BytesToBitmapWithLengh(byte[] Bytes, int lenght)
        {
            //变量
            MemoryStream stream = null;

            try
            {
                stream = new MemoryStream(Bytes, 0, lenght);
                return new System.Drawing.Bitmap(stream);
            }
            catch (ArgumentNullException e)
            {
                throw e;
            }
            catch (ArgumentException e)
            {
                throw e;
            }
            finally
            {
            }
        }
        /// <summary>
        /// 画圆角文本框
        /// </summary>
        /// <param name="g"></param>
        /// <param name="p"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="radius"></param>
        public static void DrawRoundRect(System.Drawing.Graphics g, System.Drawing.Pen p,
      float X, float Y, float width, float height, float radius)
        {
            // Builds the outline clockwise from the top edge. Straight sides run between corners,
            // and each corner is a 90-degree arc in a 2*radius square, starting at 270 (top
            // right), 0 (bottom right), 90 (bottom left) and 180 (top left). CloseFigure joins the
            // last arc back to the first line.
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddLine(X + radius, Y, X + width - (radius * 2), Y);
            gp.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90);
            gp.AddLine(X + width, Y + radius, X + width, Y + height - (radius * 2));
            gp.AddArc(X + width - (radius * 2), Y + height - (radius * 2), radius * 2, radius * 2, 0, 90);
            gp.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
            gp.AddArc(X, Y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
            gp.AddLine(X, Y + height - (radius * 2), X, Y + radius);
            gp.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
            gp.CloseFigure();
            g.DrawPath(p, gp);
            gp.Dispose();
        }
        /// <summary>
        /// 缩小控件字体
        /// </summary>
        /// <param name="tControl"></param>
        public static void SetDPiSize(Control tControl)
        {
            // Multiplies the point size by 72/96 = 0.75, so 12 pt becomes 9 pt. SetDPiSizeUp
            // applies the inverse, so calling both restores the size up to float rounding.
            tControl.Font = new System.Drawing.Font(tControl.Font.FontFamily, tControl.Font.SizeInPoints * 72 / 96);
        }
        /// <summary>
        /// 还原控件字体
        /// </summary>
        /// <param name="tControl"></param>
        public static void SetDPiSizeUp(Control tControl)
        {

            // Dividing by 72 and multiplying by 96 reverses SetDPiSize, so 9 pt becomes 12 pt.
            tControl.Font = new System.Drawing.Font(tControl.Font.FontFamily, tControl.Font.SizeInPoints / 72 * 96);

        }
        /// <summary>
        /// 计算文件大小
        /// </summary>
        /// <param name="Size"></param>
        /// <returns></returns>
        public static string CountSize(long Size)
        {
            string m_strSize="";

            long FactSize = 0;
            FactSize = Size;
            // Thresholds are powers of 1024: below 1,024 is bytes, below 1,048,576 is K, below
            // 1,073,741,824 is M, and anything larger is G, always with two decimals. For example,
            // 1,536 gives "1.50 K". Negative sizes fall into the byte branch.
            if (FactSize < 1024.00)
                m_strSize = FactSize.ToString("F2") + " B";
            else if (FactSize >= 1024.00 && FactSize < 1048576)
                m_strSize = (FactSize / 1024.00).ToString("F2") + " K";
            else if (FactSize >= 1048576 && FactSize < 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00).ToString("F2") + " M";
            else if (FactSize >= 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";
            return m_strSize;
        }
        public static string CalcTime(long second)
        {
            string Hour = "";
            string Min = "";
            string Sec = "";
            // Splits the seconds by integer division: 3,725 gives 1 hour, (3,725 - 3,600) / 60 = 2
            // minutes and 5 seconds, formatted as "01:02:05".
            long h = second / 3600;
            long m = (second - h * 3600) / 60;
            long s = second - h * 3600 - m * 60;
            // Each part is zero-padded only when below 10, so 100 or more hours print with three
            // or more digits.
            if (h < 10)
            {
                Hour = "0" + h.ToString();
            }
            else
            {
                Hour = h.ToString();
            }
            if (m < 10)
            {
                Min = "0" + m.ToString();
            }
            else
            {
                Min = m.ToString();
            }
            if (s < 10)
            {
                Sec = "0" + s.ToString();
            }
            else
            {
                Sec = s.ToString();
            }
            return Hour + ":" + Min + ":" + Sec;
        }
        //打开文件
        public static void OpenFile(string path)
        {
            // Starts the path through Process.Start and returns without waiting for the started
            // program.
            System.Diagnostics.Process.Start(path);
        }
    }
}
