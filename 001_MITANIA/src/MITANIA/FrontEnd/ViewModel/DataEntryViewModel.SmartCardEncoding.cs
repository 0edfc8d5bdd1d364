/*
 * Encodes a contactless smart card placed on the card layout, then offers two helpers used around
 * printing. EncodeHDPCard finds the smart-card element on either canvas and reads its encoding
 * type and reader name. For "Mifare" it moves the card to the reader station and opens a PC/SC
 * connection. It loads a key once through LoadKeys, then for each row of dtSmartCardCntrls picks a
 * block, authenticates it through Authenticate, writes the row's value and reads it back. All
 * three methods share the command fields (bcla, bins, bp1, bp2, len), sendBuffer, receiveBuffer,
 * their lengths and blockno, so the calls must run one after another on a single thread.
 * ToHexString turns text into the hex form that is written, and GetBestPrintableArea computes a
 * centred drawing rectangle for a print page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Drawing;
using System.Threading;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Media;

using Fargo.PrinterSDK;
using System.Data.Common;

using System.Data;
using System.Drawing.Printing;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region [CAC Smartcard Encoding]

        /// <summary>
        /// Returns true only when the Mifare path writes every row. Any failure shows a message and
        /// returns false, and in most cases moves the card to Station.Encoder first. The success
        /// path does not move the card.
        /// </summary>
        private bool EncodeHDPCard(PrintDocument document)
        {
            // Both canvases are scanned and the last "SMART CARD" element wins, so one on the back
            // canvas takes precedence over one on the front. If none is found, fe stays null and
            // the first GetValue inside the try throws, which the catch turns into a false result.
            FrameworkElement fe = null;
            foreach (FrameworkElement fer in FrontCanvas.Children)
            {
                if (fer.GetValue(DragDropViewModel.ControlType) != null)
                    if (fer.GetValue(DragDropViewModel.ControlType).ToString().Equals("SMART CARD"))
                        fe = fer;
            }

            foreach (FrameworkElement fer in BackCanvas.Children)
            {
                if (fer.GetValue(DragDropViewModel.ControlType) != null)
                    if (fer.GetValue(DragDropViewModel.ControlType).ToString().Equals("SMART CARD"))
                        fe = fer;
            }


            ICollectionView cv;
            String EncodeType = "";
            ControlViewModel cntrlCardType;
            String Reader = "";

            try
            {
            cv = CollectionViewSource.GetDefaultView(fe.GetValue(DragDropViewModel.CtrPCollection));
            // FirstOrDefault returns null when the property is absent, and the following
            // .TextValue then throws into the catch. A missing "Type Of Encoding" or "Encoder"
            // entry therefore fails the encode rather than using a default.
            EncodeType = ((DataFieldItem)(cv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Type Of Encoding"))).TextValue;

            cntrlCardType = (cv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Card Type"));

            // This text is the PC/SC reader name passed to SCardConnect, so it must match an
            // installed reader exactly.
            Reader = ((DataFieldItem)(cv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Encoder"))).TextValue;

                if (EncodeType == "Mifare")
                {
                    // The fixed sleeps here and below are the only pacing between card movement
                    // and reader commands. Nothing polls whether the card or reader is ready.
                    new Movement(PrinterName).MoveTo(Station.Reader, 0);
                    System.Threading.Thread.Sleep(2500);

                    IntPtr hCard = IntPtr.Zero;
                    IntPtr hContext = IntPtr.Zero;
                    

                    int ret = SCardEstablishContext(0, 0, 0, out hContext);
                    if (ret == SCardDemo.SCard.SCARD_S_SUCCESS)
                    {
                        System.Threading.Thread.Sleep(500);
                        uint ActiveProtocol = 0;
                        // The preferred protocol T1 must agree with the dwProtocol set in every
                        // IO request below.
                        if ((SCardConnect(hContext, Reader, SCardDemo.SCard.SCARD_SHARE_SHARED, SCardDemo.SCard.SCARD_PROTOCOL_T1, out hCard, out ActiveProtocol)) == SCardDemo.SCard.SCARD_S_SUCCESS)
                        {
                            System.Threading.Thread.Sleep(500);
                            int discardedChars;
                            byte[] keyData = HexToBytenByteToHex.GetBytes("FFFFFFFFFFFF", out discardedChars);
                            String fieldVal = "";

                            #region Loading keys
                            // The key is loaded once per card before any block is touched. Every
                            // Authenticate call in the loop relies on the key slot this fills.
                            if (LoadKeys(hCard) == true)
                            {
                                System.Threading.Thread.Sleep(500);
                                // Each card starts its own block sequence, so a card encoded after
                                // one that reached block 36 starts again from its first sector.
                                blockno = 0;
                                foreach (DataRow dr in dtSmartCardCntrls.Rows)
                                {
                                    // Below 36 the block is Sector squared, for example Sector 2
                                    // gives block 4 and Sector 6 gives block 36. Once blockno has
                                    // reached 36, each later row simply takes the next block (37,
                                    // 38, …) and its Sector value is ignored.
                                    if (blockno >= 36)
                                        blockno++;
                                    else
                                        blockno = int.Parse(dr["Sector"].ToString()) * int.Parse(dr["Sector"].ToString());

                                    #region Authenticating the card

                                    // Authenticate reads the shared blockno field, so it must run
                                    // after blockno is set for this row. A failed authentication
                                    // releases the card and returns false.
                                    if (Authenticate(hCard))
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        // A fresh zeroed buffer per row means a value shorter than
                                        // 16 bytes is padded with zeros instead of carrying bytes
                                        // from the previous row or from Authenticate's command.
                                        sendBuffer = new byte[255];

                                        HiDWinscard.SCARD_IO_REQUEST sendRequest = new HiDWinscard.SCARD_IO_REQUEST();
                                        HiDWinscard.SCARD_IO_REQUEST recvRequest = new HiDWinscard.SCARD_IO_REQUEST();

                                        sendRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;
                                        sendRequest.cbPciLength = 8;
                                        recvRequest.cbPciLength = 8;
                                        recvRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;

                                        fieldVal = dr["FieldValue"].ToString();
                                        // The field text becomes hex through ToHexString (for
                                        // example "Hi" gives "4869"), and that hex text is handed
                                        // to GetBytes to produce the bytes placed into the block.
                                        byte[] messagebytes = HexToBytenByteToHex.GetBytes(ToHexString(fieldVal), out discardedChars);

                                        bcla = 0xFF;
                                        bins = 0xD6;
                                        bp1 = 0x00;
                                        // The cast keeps only the low eight bits, so block numbers
                                        // must stay within 0 to 255 to address the intended block.
                                        bp2 = (byte)blockno;

                                        sendBuffer[0] = bcla;
                                        sendBuffer[1] = bins;
                                        sendBuffer[2] = bp1;
                                        sendBuffer[3] = bp2;
                                        // Lc is fixed at 16, one Mifare Classic block, whatever
                                        // the length of messagebytes.
                                        sendBuffer[4] = 16;

                                        for (int i = 0; i <= messagebytes.Length - 1; i++)
                                            sendBuffer[i + 5] = messagebytes[i];

                                        // 21 is the 5 header bytes plus 16 data bytes. Message
                                        // bytes beyond index 20 are copied into the buffer but
                                        // never sent.
                                        sendbufferlen = 21;
                                        // On input this is the capacity SCardTransmit may fill. On
                                        // return it holds the actual response length, which the
                                        // status check below indexes from.
                                        receivebufferlen = 18;
                                        int transmitRet = SCardTransmit(hCard, ref sendRequest, sendBuffer,
                                            sendbufferlen, ref recvRequest, receiveBuffer, ref receivebufferlen);


                                        if (transmitRet == SCardDemo.SCard.SCARD_S_SUCCESS)
                                        {
                                            // The final two response bytes must be 90 00, the ISO
                                            // 7816 success status word, before the block is read
                                            // back.
                                            if (receiveBuffer[receivebufferlen - 2] == 0x90 && receiveBuffer[receivebufferlen - 1] == 0x00)
                                            {

                                                // Reads the same block back with a READ BINARY
                                                // command. Only a successful read updates read.txt,
                                                // and a failed read is not reported, so the loop
                                                // continues.
                                                bcla = 0xFF;
                                                bins = 0xB0;
                                                bp1 = 0x00;
                                                bp2 = (byte)blockno;

                                                sendBuffer[0] = bcla;
                                                sendBuffer[1] = bins;
                                                sendBuffer[2] = bp1;
                                                sendBuffer[3] = bp2;
                                                sendBuffer[4] = 0;  // Le

                                                sendbufferlen = 5;
                                                // 18 allows the 16 block bytes plus the two status
                                                // bytes.
                                                receivebufferlen = 18;
                                                transmitRet = SCardTransmit(hCard, ref sendRequest, sendBuffer,
                                                    sendbufferlen, ref recvRequest, receiveBuffer, ref receivebufferlen);

                                                if (transmitRet == SCardDemo.SCard.SCARD_S_SUCCESS)
                                                {
                                                    if (receiveBuffer[receivebufferlen - 2] == 0x90 && receiveBuffer[receivebufferlen - 1] == 0x00)
                                                    {
                                                        // The StreamWriter overwrites the file each time, so
                                                        // after the loop read.txt holds only the last row's
                                                        // readback.
                                                        using (StreamWriter sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + "/read.txt"))
                                                        {
                                                            // The whole receiveBuffer is decoded, not just
                                                            // receivebufferlen bytes. ASCII decoding turns bytes
                                                            // above 0x7F into '?', so the 0x90 of the status
                                                            // word becomes '?', and cutting at the last '?'
                                                            // drops it. If no '?' is present, LastIndexOf gives
                                                            // -1, Remove throws, and the catch returns false.
                                                            sw.WriteLine(System.Text.Encoding.ASCII.GetString(receiveBuffer).Replace("\0", "").Remove(System.Text.Encoding.ASCII.GetString(receiveBuffer).Replace("\0", "").LastIndexOf('?')));
                                                            
                                                        }

                                                        
                                                    }

                                                }
                                            }


                                            else
                                            {
                                                // A write rejected by the card unpowers it, releases
                                                // the context and returns the card to the encoder
                                                // station before failing. The same sequence follows
                                                // a failed transmit, a failed authentication or a
                                                // failed key load.
                                                System.Windows.Forms.MessageBox.Show("Error in encode");
                                                SCardDisconnect(hCard, SCardDemo.SCard.SCARD_UNPOWER_CARD);
                                                System.Threading.Thread.Sleep(500);
                                                SCardReleaseContext(hContext);
                                                System.Threading.Thread.Sleep(500);
                                                new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show("Error in encode");
                                            SCardDisconnect(hCard, SCardDemo.SCard.SCARD_UNPOWER_CARD);
                                            System.Threading.Thread.Sleep(500);
                                            SCardReleaseContext(hContext);
                                            System.Threading.Thread.Sleep(500);
                                            new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                                            return false;
                                        }

                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show("Error in encode");
                                        SCardDisconnect(hCard, SCardDemo.SCard.SCARD_UNPOWER_CARD);
                                        System.Threading.Thread.Sleep(500);
                                        SCardReleaseContext(hContext);
                                        System.Threading.Thread.Sleep(500);
                                        new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                                        return false;
                                    }
                                    #endregion
                                }


                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Error in encode");
                                SCardDisconnect(hCard, SCardDemo.SCard.SCARD_UNPOWER_CARD);
                                System.Threading.Thread.Sleep(500);
                                SCardReleaseContext(hContext);
                                System.Threading.Thread.Sleep(500);
                                new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                                return false;
                            }
                            #endregion
                        }
                        else
                        {
                            // Connection failure moves the card and returns false without calling
                            // SCardDisconnect, since no card handle was obtained.
                            MessageBox.Show("Error in connecting reader...Please try again");
                            new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                            return false;
                        }
                        // Reached only after every row has been written. The context is released
                        // here, and the method then falls through to return true.
                        SCardReleaseContext(hContext);
                    }
                    else
                    {
                        MessageBox.Show("Error in connecting reader...Please try again");
                        new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                        return false;
                    }

                }
                else
                {
                    // Any encoding type other than "Mifare" fails at once, with no message and no
                    // card movement.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches every exception raised in the try, such as a missing element or
                // property, a non-numeric Sector or a Remove on text without '?'. It does not
                // disconnect the card or release the context.
                MessageBox.Show("Error in encode");
                new Movement(PrinterName).MoveTo(Station.Encoder, 0);
                return false;
            }

            return true;
        }
        #endregion

        #region [Common Methods]

        /// <summary>
        /// Each character becomes its code in lowercase hex with no padding, for example "Hi" gives
        /// "4869".
        /// </summary>
        public static String ToHexString(String str)
        {
            // An empty string yields an empty result. A null string throws when the foreach
            // starts.
            var sb = new StringBuilder();

            foreach (char t in str)
            {
                sb.Append(Convert.ToInt32(t).ToString("x"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sends a GENERAL AUTHENTICATE command for the block held in the shared blockno field and
        /// returns true only on status 90 00. It writes into the shared sendBuffer and overwrites
        /// receivebufferlen, so it must not overlap another transmit.
        /// </summary>
        private bool Authenticate(System.IntPtr hCard)
        {
            HiDWinscard.SCARD_IO_REQUEST sendRequest = new HiDWinscard.SCARD_IO_REQUEST();
            HiDWinscard.SCARD_IO_REQUEST recvRequest = new HiDWinscard.SCARD_IO_REQUEST();

            sendRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;
            sendRequest.cbPciLength = 8;
            recvRequest.cbPciLength = 8;
            recvRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;


            bcla = 0xFF;
            bins = 0x86;
            bp1 = 0x00;
            bp2 = 0x00;
            len = 0x05;           

            sendBuffer[0] = bcla;
            sendBuffer[1] = bins;
            sendBuffer[2] = bp1;
            sendBuffer[3] = bp2;
            sendBuffer[4] = len;           
            // The five data bytes are the version byte, two address bytes with blockno as the low
            // byte, the key type, and the key number. The key number is 0, the same slot LoadKeys
            // selects through keyStructure.
            sendBuffer[5] = 0x01;
            sendBuffer[6] = 0x00;            
            sendBuffer[7] = (byte)blockno;
            sendBuffer[8] = 0x60;
            sendBuffer[9] = 0;

            sendbufferlen = 10;
            // 255 is the capacity offered to SCardTransmit, which replaces it with the real
            // response length used in the status check.
            receivebufferlen = 255;

            int transmitRet = SCardTransmit(hCard, ref sendRequest, sendBuffer,
            sendbufferlen, ref recvRequest, receiveBuffer, ref receivebufferlen);

            if (transmitRet == SCardDemo.SCard.SCARD_S_SUCCESS)
            {
                if (receiveBuffer[receivebufferlen - 2] == 0x90 && receiveBuffer[receivebufferlen - 1] == 0x00)
                {
                    return true;
                }
                else
                {
                    return false;
                }               
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a LOAD KEYS command that stores a six-byte key in the reader under key number
        /// keyStructure (0). It returns true only when the reader answers 90 00.
        /// </summary>
        private bool LoadKeys(System.IntPtr hCard)
        {
            HiDWinscard.SCARD_IO_REQUEST sendRequest = new HiDWinscard.SCARD_IO_REQUEST();
            HiDWinscard.SCARD_IO_REQUEST recvRequest = new HiDWinscard.SCARD_IO_REQUEST();

            sendRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;
            sendRequest.cbPciLength = 8;
            recvRequest.cbPciLength = 8;
            recvRequest.dwProtocol = SCardDemo.SCard.SCARD_PROTOCOL_T1;

            int keyStructure;

            String key = "FFFFFFFFFFFF";
            byte[] keyData = HexToBytenByteToHex.GetBytes(key, out discarded);

            keyStructure = 0;

            bcla = 0xFF;
            bins = 0x82;
            bp1 = 0x20;
            bp2 =(byte)keyStructure;
            len = 0x06;           

            sendBuffer[0] = bcla;
            sendBuffer[1] = bins;
            sendBuffer[2] = bp1;
            sendBuffer[3] = bp2;
            sendBuffer[4] = len;

            // The twelve-digit hex key string yields six bytes, filling positions 5 to 10. That
            // matches Lc 6 and a command length of 11.
            for (int i = 0; i <= keyData.Length-1; i++)
                sendBuffer[i + 5] = keyData[i];

            sendbufferlen = 11;
            receivebufferlen = 255;

            int transmitRet = SCardTransmit(hCard, ref sendRequest, sendBuffer,
            sendbufferlen, ref recvRequest, receiveBuffer, ref receivebufferlen);

            if (transmitRet == SCardDemo.SCard.SCARD_S_SUCCESS)
            {
                if (receiveBuffer[receivebufferlen - 2] == 0x90 && receiveBuffer[receivebufferlen - 1] == 0x00)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clips the margin rectangle to the printer's printable area, then makes opposite margins
        /// equal. For example, on a page 850 wide where the clipped area spans 25 to 800, the right
        /// gap of 50 exceeds the left of 25, so the result spans 50 to 800.
        /// </summary>
        public System.Drawing.RectangleF GetBestPrintableArea(System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.RectangleF marginBounds = (System.Drawing.RectangleF)e.MarginBounds;

            System.Drawing.RectangleF printableArea = e.PageSettings.PrintableArea;

            // Get the page bounds for future use.
            System.Drawing.RectangleF pageBounds = (System.Drawing.RectangleF)e.PageBounds;

            // Landscape pages of the page need to have portrait and landscape
            // areas swapped; i.e. width and height values, because the graphics 
            // object orientation moves with the paper orientation.
            if (e.PageSettings.Landscape) 
                printableArea = new System.Drawing.RectangleF(printableArea.Y, printableArea.X, printableArea.Height, printableArea.Width); 

            // Next, take the intersection of theprintable rectangle with the 
            // verso margin rectangle.
            System.Drawing.RectangleF intersectArea = System.Drawing.RectangleF.FromLTRB(
                Math.Max(marginBounds.Left, printableArea.Left),
                Math.Max(marginBounds.Top, printableArea.Top),
                Math.Min(marginBounds.Right, printableArea.Right),
                Math.Min(marginBounds.Bottom, printableArea.Bottom));

            // Lastly, transform the intersected rectangle areas based on the
            // differences between the printable areas and the rectangle areas.
            float leftMargin = Math.Max(intersectArea.Left, pageBounds.Right - intersectArea.Right);
            // The same rule applies vertically: the larger of the top gap and the bottom gap is
            // used for both.
            float topMargin = Math.Max(intersectArea.Top, pageBounds.Bottom - intersectArea.Bottom);
            // Because both sides use the larger gap, the result always lies inside the clipped
            // area and is centred on the page.
            intersectArea = System.Drawing.RectangleF.FromLTRB(leftMargin, topMargin, pageBounds.Right - leftMargin, pageBounds.Bottom - topMargin);

            // Return the page rectangle that will conform to the printable page.
            return intersectArea;
        }
         
        #endregion

    }
}
