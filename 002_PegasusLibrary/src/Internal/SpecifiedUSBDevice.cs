using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;

namespace Pegasus.Library.Internal
{

    /// <summary>
    /// USB HID link to the pen. Command replies and pen packets arrive on the read thread through
    /// HandleDataReceived, while commands are sent from the caller's thread. The two sides meet
    /// only through SendUSBCommandManualResetEvent, ResultBuffer, rawMode and UsbDownloadState.
    /// </summary>
    internal class SpecifiedUSBDevice : HIDDevice, IPenDevice
    {        
        #region Data Members
        /// <summary>
        /// Set by the read thread once a recognised reply has been stored. PerformUSBCommand resets
        /// it before it sends, so a reply left over from an earlier command cannot release the
        /// wait.
        /// </summary>
        ManualResetEvent SendUSBCommandManualResetEvent = new ManualResetEvent(false);
        ManualResetEvent DownloadManualResetEvent = new ManualResetEvent(false);
        /// <summary>
        /// Static, so every instance shares one count. It is written by the read thread when the
        /// download header arrives and read by Download and GetNotesSize once they have waited for
        /// it.
        /// </summary>
        private static int DownloadReportCount = 0;
        /// <summary>
        /// Static high-water mark for progress, so that the progress event only ever moves forward.
        /// Download resets it to 0 before each transfer.
        /// </summary>
        private static int LastProgressPercent = 0;

        /// <summary>
        /// Holds the last reply captured by the read thread. PerformUSBCommand clears it to null
        /// before sending, so a null result means no reply arrived within the timeout.
        /// </summary>
        private byte[] ResultBuffer;

        /// <summary>
        /// Downloading means the read thread has seen the download header and stopped parsing
        /// packets. Download and GetNotesSize must set it back to None in a finally block, or every
        /// later packet is ignored.
        /// </summary>
        private UsbDownloadState UsbDownloadState;
        #endregion

        #region USB Command Constants

        //System Commands Output Reports

        internal static byte[] GetVersionCommand = { 0x95 };

        /// <summary>
        /// Bytes 2 and 3 are overwritten by SetTabletAndPenMode. Because the array is static,
        /// concurrent callers would share it.
        /// </summary>
        private static byte[] TabletAndPenModeCommand = { 0x80, 0xB5, 0x01, 0x01 };
        /// <summary>
        /// Bytes 2 to 5 receive the id from SetDeviceID. The array is static and mutated in place,
        /// like the other templates with zero placeholders.
        /// </summary>
        private static byte[] SetDeviceIDCommand = { 0x80, 0xD0, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] GetDeviceIDCommand = { 0x80, 0xD1 };
        private static byte[] ClearIDCommand = { 0x80, 0xD2 };
        private static byte[] GetDeviceChipIDCommand = { 0x80, 0xD3 };

        private static byte[] GetNoteCountCommand = { 0x80, 0xC0 };
        private static byte[] GetNumberOfPacketsCommand = { 0xB5 };

        /// <summary>
        /// Bytes 2 to 5 carry X and Y as little-endian 16-bit values, written by TestPenToTablet.
        /// </summary>
        private static byte[] TestPenToTabletCommand = { 0x80, 0xC9, 0x00, 0x00, 0x00, 0x00 };

        internal static byte[] DownloadCommand = { 0xB5 };
        internal static byte[] DownloadAck = { 0xB6 };
        internal static byte[] DownloadAckFake = { 0xB8 };//for dumping
        internal static byte[] DownloadNack = { 0xB7 };

        internal static byte[] EraseCommand = { 0xB0 };

        /// <summary>
        /// Bytes 2 to 5 carry the minute count, least significant byte first, written by
        /// SetDateTime.
        /// </summary>
        internal static byte[] SetDateTimeCommand = { 0x80, 0xB7, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The two bytes after 0xB7 form a big-endian report number, here report 1. Download builds
        /// its own local arrays of this shape and does not use this field.
        /// </summary>
        internal static byte[] RetransmitReportOne = { 0xB7, 0x00, 0x01 };
        /// <summary>
        /// Only bytes 1 to 5 are addressable; byte 1 selects which value is being set, CA through
        /// CF.
        /// </summary>
        internal static byte[] SetCalibrationCommand = { 0x80, 0xCA, 0x00, 0x00, 0x00, 0x00 };
        internal static byte[] SetRawModeCommand = { 0x98 };
        internal static byte[] CancelRawModeCommand = { 0x99 };
        /// <summary>
        /// Byte 3 is replaced by SendOSCommand.
        /// </summary>
        internal static byte[] SetOSCommand = { 0x80, 0xBA, 0x00, 0x04 };

        internal static byte[] DisconnectCommand = { 0xB3 };

        private static byte[] GetOSCommand = { 0x80, 0xBA, 0x01 };

        /// <summary>
        /// Gets a value indicating whether the device is in raw mode or not.
        /// </summary>
        internal bool RawMode
        {
            // The field only becomes true when the device acknowledges with 80 98, which the read
            // thread handles. Setting the property to true does not change it directly.
            get { return rawMode; }
            set
            {
                if (value)
                    PerformUSBCommand(SetRawModeCommand);
                else
                {
                    // Nothing comes back from cancelling raw mode, so the flag is cleared locally
                    // right after the send.
                    SendUSBCommand(CancelRawModeCommand);
                    rawMode = false;
                }
            }
        }

        private bool rawMode = false;




        #endregion USB Command Constants

        #region Public Interface
        /// <summary>
        /// Detect Method: Finds a HaloW_HID device connected to the system.
        /// </summary>
        /// <returns>When the method finds a HaloW_HID device on the USB,
        /// the method returns a SpecifiedUSBDevice object that you can use
        /// to communicate with the device. On failure, the method returns
        /// a null reference (Nothing in Visual Basic)</returns>
        public static SpecifiedUSBDevice FindSpecifiedDevice(int vendor_id, int product_id)
        {
            // Returns null when no matching device is present, and callers must check for that.
            return (SpecifiedUSBDevice)HIDDevice.FindDevice(vendor_id, product_id, typeof(SpecifiedUSBDevice));
        }
        #endregion

        #region Overrides
        /// <summary>
        /// This abstract method gets called during the device’s read
        /// thread when you receive an input report from the device.
        /// It is called from within the read thread.
        /// </summary>
        /// <param name="data">An array that contains the contents of
        /// the device’s input report.</param>
        protected override void HandleDataReceived(byte[] data, int dataLength)
        {            

            #region Raw Mode

            // In raw mode the whole report goes to the raw handler untouched and is never scanned
            // for replies.
            if (RawMode)
            {
                // The input buffer can be longer than the valid data, so it is trimmed to
                // dataLength before it is passed on.
                Array.Resize(ref data, dataLength);
                //Raw Mode always assumes that there cant be responses mixed with packets.
                //So fire the event and return.
                Core.DoRawDataReceived(data);
                return;
            }

            #endregion

            // While a download runs, Download reads reports itself, so this scanner does nothing
            // in that state.
            if (UsbDownloadState == UsbDownloadState.None)
            {
                // The index advances by the length of whatever was recognised. Unknown bytes are
                // skipped one at a time so the scan can find the next frame start.
                for (int i = 0; i < dataLength; )
                {
                    //Check first for Download Response
                    // Example Response for full notebook:
                    //  AA AA AA AA AA 0F 07 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 83 07 55 55 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 00 00 00         
                    // Example Response for empty notebook:
                    //  AA AA AA AA AA 01 04 83 07 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 55 55 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF

                    int PIDOffset = (Core.PID == (uint)XPDeviceProduct.Swing) ? 1 : 0;

                    // Download header layout: five AA bytes, then the report count, then 55 55.
                    // Swing devices use a three-byte count, which pushes the 55 55 one byte
                    // further along. In the empty-notebook example the bytes 01 04 give a count of
                    // 0x0104, which is 260 reports.
                    if (dataLength - i > 8 + PIDOffset && data[i] == 0xAA && data[i + 1] == 0xAA && data[i + 2] == 0xAA && data[i + 3] == 0xAA && data[i + 4] == 0xAA && data[i+7 + PIDOffset] == 0x55 && data[i+8 + PIDOffset] == 0x55)
                    {
                        
                        if (Core.PID == (uint)XPDeviceProduct.Swing)
                        {
                            // Big-endian 24-bit count. For example, 00 01 04 gives 260.
                            DownloadReportCount = (data[i + 5] << 16) + (data[i + 6] << 8) + data[i + 7];
                        }
                        else
                        {
                            DownloadReportCount = (data[i + 5] << 8) + data[i + 6];
                        }
                        UsbDownloadState = UsbDownloadState.Downloading;
                        // Stops the asynchronous reader, so that Download can read the raw reports
                        // directly. The rest of this input report is dropped.
                        HoldAsyncRead = true;
                        DownloadManualResetEvent.Set();
                        return;

                    }


                    //Next check for Packets (0x40 to 0x7F in the high nibble)
                    if ((data[i] & 0x40) == 0x40)
                    {
                        // A packet split at the end of the report is dropped rather than carried
                        // into the next report.
                        if ((dataLength - i) < 6)
                        {
                            //if we don't have a complete packet, exit now (should be rare, but can happen)
                            return;
                        }
                        //copy the next 6 bytes into a new packet (packets are always 6 long,
                        //which is why dashreport worked to split them up, a packet will never be
                        //spread across 2 dashreports, but a reports can contain more than one packet.)
                        byte[] packet = new byte[6];
                        Array.Copy(data, i, packet, 0, 6);
                        //parsing each packet individiually avoids resyncing packets, which
                        //produced invalid packets (invalid pressure, invalid batteries, invalid x/y)
                        Core.ParsePacket(packet);
                        i += 6;
                        continue;
                    }
                    else if ((i < dataLength - 2) && data[i] == 0x80 && data[i + 1] == 0xa9)   // Get Version request 
                    {
                        // Incomplete version replies are dropped. The waiter is then not signalled
                        // and times out.
                        if ((dataLength - i) < 11)
                        {
                            return;
                        }

                        byte[] result = new byte[11];
                        Array.Copy(data, i, result, 0, 11);
                        Core.ParseGetVersionResponse(result);
                        SendUSBCommandManualResetEvent.Set();
                        i += 11;
                        continue;
                    }
                    else if ((i < dataLength - 2) && data[i] == 0x80 && data[i + 1] == 0x98)
                    {
                        // Raw mode is acknowledged here. Every report after this one bypasses
                        // parsing.
                        rawMode = true;
                        SendUSBCommandManualResetEvent.Set();
                        i += 2;
                        continue;
                    }
                    else if ((i < dataLength - 2) && data[i] == 0x81)
                    {
                        //What response do we have?
                        int size = 0;
                        // Reply lengths include the two-byte 81 xx header. Codes that are not
                        // listed here are treated as noise.
                        switch (data[i + 1])
                        {
                            case 0xc0:                                  // Return Current Note Count
                                size = 4;
                                break;
                            case 0xc1:
                                size = 6;
                                break;
                            case 0xD0:      //Return Pen ID response
                                size = 3;
                                break;
                            case 0xd1:
                                size = 6;
                                break;
                            case 0xd2:                                  // Clear Pen ID Response
                                size = 3;
                                break;
                            case 0xD3:                                  // Return Pen ChipId
                                size = 14;
                                break;
                            case 0xC9:                                  // Return Pen To Tablet Response
                                size = 34;
                                break;
                        }
                        if (size == 0)
                        {
                            //unknown response, move to the next byte
                            i++;
                            continue;
                        }
                        if ((dataLength - i) < size)
                        {
                            // A partial reply is discarded and never stitched to the next report,
                            // so the waiting command times out with a null result.
                            return; //just wait for the rest of the data
                        }
                        ResultBuffer = new byte[size];
                        Array.Copy(data, i, ResultBuffer, 0, size);
                        // Only the newest reply is kept. If several replies fall within one wait,
                        // the last one wins.
                        SendUSBCommandManualResetEvent.Set();
                        i += size;
                        continue;
                    }
                    //just move to the next byte
                    i++;
                }
            }
        }
        #endregion

        #region Internal Helpers

        /// <summary>
        /// Raises the asynchronous download progress event, which tells the 
        /// synchronization context to fire the download progress event on the main
        /// thread.
        /// </summary>
        /// <param name="ProgressPercent"></param>
        private void RaiseDownloadProgressEvent(int ProgressPercent)
        {
            // Only strictly rising values up to 100 are raised, which suppresses duplicate events
            // when several reports map to the same percentage.
            if (ProgressPercent <= 100 && ProgressPercent > LastProgressPercent)
            {
                Core.AsyncCallEvent(PenActions.PenDownloadProgress, ProgressPercent, 0);
                LastProgressPercent = ProgressPercent;
            }            
        }
        #endregion

        #region Public Methods

        public override void SendUSBCommand(byte[] Command)
        {
            // Output report layout: byte 0 is the report id, byte 1 is 0x02, byte 2 is the command
            // length, and the command starts at byte 3. Commands longer than OutputReportLength
            // minus 3 throw in Array.Copy.
            byte[] report = new byte[OutputReportLength];
            report[0] = 0x00;
            report[1] = 0x02;
            report[2] = (byte)Command.Length;

            Array.Copy(Command, 0, report, 3, Command.Length);

            Write(report);
        }

        internal byte[] PerformUSBCommand(byte[] Command)
        {
            ResultBuffer = null;
            SendUSBCommandManualResetEvent.Reset();
            SendUSBCommand(Command);
            // Waits at most 200 ms. On timeout the method returns null rather than throwing, so
            // every caller must handle null.
            SendUSBCommandManualResetEvent.WaitOne(200);
            return ResultBuffer;
        }

        /// <summary>
        /// Converts byteArray to HexString. Each hex string is preceded by " ".
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        static private string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                builder.AppendFormat(" {0:x2}", b);
            }
            return builder.ToString();
        }

        static private int ParseUSBCommandResponse(byte[] data)
        {
            // Expects a reply shaped as 81 xx. A null array throws NullReferenceException, and
            // unlisted codes give 0, which SetDeviceID and ClearDeviceID treat as success.
            switch (data[1])
            {
                case 0xC0:                                      // Return Current Note Count
                    // Little-endian 16-bit count. For example, 05 01 gives 0x0105, which is 261.
                    return data[2] + ((int)data[3] << 8);
                case 0xC1:
                    return data[2] + ((int)data[3] << 8) + ((int)data[4] << 16) + ((int)data[5] << 24);
                case 0xD0:      //Set Device ID, return value
                    return data[2];
                case 0xD1:      //Return Pen ID
                    byte[] id = new byte[4];
                    Array.Copy(data, 2, id, 0, 4);
                    return Core.ByteArrayToInt(id);
                case 0xD2:
                    return data[2];
            }
            return 0;
        }

        public string GetPortName()
        {
            return "USB";
        }


        
        public void Download()
        {
            bool writeReport = false;
            string PenPath = HIDDevice.AssemblyDirectory;

            // The report writer discards everything, and writeReport is always false, so none of the
            // report lines below are ever written.
            StreamWriter report = StreamWriter.Null;
            if (writeReport == true)
            {
                report.WriteLine("Download Report");
                report.WriteLine("-------------------");
                report.WriteLine("Time: " + DateTime.Now);
            }

            //How many notes?
            int numNotebooks = this.GetNumberOfNotes();

            if (writeReport == true)
            {
                report.WriteLine("Note Count = " + numNotebooks);
            }
            
            // A count of -1, meaning no reply, is not 0, so in that case the download command is
            // still sent.
            if (numNotebooks == 0)
            {
                Core.notebook = new Notebook();
                if (writeReport == true)
                {
                    report.WriteLine("Note Count is 0 -> Return empty notebook.");
                }
                return; // Don't do anything if there are no notebooks.
            }


            byte[] DataBuffer;
            int DownloadCounter = 0;
            int DownloadSize = 0;
            LastProgressPercent = 0;

            //send download command and handle everything with events.
            DownloadManualResetEvent.Reset();
            SendUSBCommand(DownloadCommand);

            // Waits up to a second for the read thread to see the header and switch
            // UsbDownloadState. With no header by then, the method throws the no-response error.
            DownloadManualResetEvent.WaitOne(1000);

            if (UsbDownloadState == UsbDownloadState.Downloading)
            {
                try
                {
                    if (writeReport == true)
                    {
                        report.WriteLine("UsbDownloadState = UsbDownloadState.Downloading");
                    }

                    int BytesRead = 0;

                    // Each report occupies InputReportLength bytes in the raw buffer. DataBuffer
                    // reserves 62 payload bytes per report, which is a 64-byte report minus two
                    // header bytes.
                    DownloadSize = InputReportLength * DownloadReportCount;
                    if (writeReport == true)
                    {
                        report.WriteLine("DownloadSize=" + DownloadSize);
                    }
                 
                    byte[] DownloadBuffer = new byte[DownloadSize];
                    byte[] TempBuffer     = new byte[DownloadSize];
                    DataBuffer            = new byte[DownloadReportCount * (64 - 2)];
                    
                    if (writeReport == true)
                    {
                        report.WriteLine("");
                        report.WriteLine("Download Reports.");
                        report.WriteLine("-------------------");
                    }

                    DebugString("Begin Download! Sending Ack...");
                    // This acknowledgement starts the flow of data reports, so DownloadReportCount
                    // must already be known here.
                    SendUSBCommand(DownloadAck);
                    DebugString("Done.\n");




                    try
                    {
                        

                        if (writeReport == true)
                        {
                            report.WriteLine("Read raw reports into temprary buffer [" + DownloadSize
                                + "] and copy all reports into DownloadBuffer[" + DownloadSize + "].");
                        }

                        //We are bascially reading DownloadBuffer
                        while (DownloadCounter != DownloadSize)
                        {                        

                            //DownloadCounter should never exceed DownloadSize.
                            if (DownloadCounter > DownloadSize)
                            {
                                if (writeReport == true)
                                {
                                    report.WriteLine("Logical Error: DownloadCounter > DownloadSize!");
                                }                                                                    
                            }

                            DebugString("Read Raw Report...");                            
                            if (writeReport == true)
                            {
                                report.Write("Read Raw Report...");                            
                            }
                            // The loop stops at the first failed read. Any reports it did not get
                            // are fetched afterwards as missing ones.
                            bool Successed = readRawReportFromDevice(ref TempBuffer, ref BytesRead);
                            DebugString("Done.\n");
                            if (Successed)
                            {
                                if (writeReport == true)
                                {
                                    report.Write("Successed.");
                                }
                            }
                            else
                            {
                                if (writeReport == true)
                                {
                                    report.WriteLine("Failed.");
                                }
                                break;
                            }



                            int Room = DownloadSize - DownloadCounter - BytesRead;

                            if (writeReport == true)
                            {
                                report.WriteLine(" BytesRead=" + BytesRead + ". Copy bytes into DownloadBuffer at position "
                                    + DownloadCounter + ". Room left = " + Room);
                            }

                            // The last read is trimmed so it cannot overrun DownloadBuffer. For
                            // example, with 100 bytes of room left and 128 bytes read, only 100
                            // are copied.
                            if (Room < 0)
                            {
                                BytesRead += Room;
                            }

                            Array.Copy(TempBuffer, 0, DownloadBuffer, DownloadCounter, BytesRead);
                            DownloadCounter += BytesRead;

                            RaiseDownloadProgressEvent((DownloadCounter * 100) / DownloadSize);
                        }//while

                        if (writeReport == true)
                        {
                            report.Write("Finished Download. ");                        
                        }

                        if (DownloadCounter == DownloadSize)
                        {

                            if (writeReport == true)
                            {
                                report.WriteLine("All bytes received!\n");
                            }

                        }
                        else
                        {
                            if (writeReport == true)
                            {
                                report.WriteLine("There are missing bytes. Expected Reports:" + DownloadReportCount + " Downloaded:" + (DownloadCounter/InputReportLength) + " Missing Reports:" + ((DownloadSize - DownloadCounter)/InputReportLength) + "\n");
                            }
                        }


                        if (writeReport == true)
                        {
                            report.WriteLine("");
                            report.WriteLine("Processing DownloadBuffer.");
                            report.WriteLine("------------------------------");
                            report.WriteLine("Extract dowloaded data into DataBuffer[" + 
                                (DownloadReportCount * (64 - 2)) + "].");
                        }

                        int lastReportOneRead = 0;

                        //Extract data for DataBuffer from DownloadBuffer. We dopn't have to check
                        //CRC to throw out corrupted reports; because if there is any corrupted
                        //report or missing report, they will be retrieved later.

                        List<int> Missing = new List<int>();
                        // Each raw report places its payload at (number minus 1) times the payload
                        // size. Reports that arrive out of order still land in the right place,
                        // and out-of-range numbers are skipped.
                        for (int i = 0; i < DownloadCounter; i += InputReportLength)
                        {
                            int ReportNumber;
                            if (Core.PID == (uint)XPDeviceProduct.Swing)
                            {
                                // Swing reports carry a three-byte report number after byte 0,
                                // leaving 61 payload bytes. Other devices use two bytes and 62
                                // payload bytes.
                                ReportNumber = (DownloadBuffer[i + 1] << 16) + (DownloadBuffer[i + 2] << 8) + DownloadBuffer[i + 3];

                                if (ReportNumber < 1 || ReportNumber > DownloadReportCount)
                                    continue;

                                Array.Copy(DownloadBuffer, i + 4, DataBuffer, ((ReportNumber - 1) * 61), 61);
                            }
                            else
                            {
                                ReportNumber = (DownloadBuffer[i + 1] << 8) + DownloadBuffer[i + 2];

                                if (ReportNumber < 1 || ReportNumber > DownloadReportCount)
                                    continue;

                                Array.Copy(DownloadBuffer, i + 3, DataBuffer, ((ReportNumber - 1) * 62), 62);
                            }

                            //ReportNumber-1 -> Index

                            for (int MissingIndex = lastReportOneRead + 1; MissingIndex < ReportNumber; MissingIndex++)
                                Missing.Add(MissingIndex);



                            // Gaps are found by comparing against the previous report number. This
                            // assumes report numbers only rise; an earlier number adds no gaps
                            // here.
                            lastReportOneRead = ReportNumber;
                        }//for

                        // Adds every report after the last one seen, which covers a transfer that
                        // ended early.
                        for (int MissingIndex = lastReportOneRead + 1; MissingIndex <= DownloadReportCount; MissingIndex++)
                            Missing.Add(MissingIndex);


                        if (writeReport == true)
                        {
                            report.WriteLine("Download Buffer Processed.");
                            report.WriteLine("Missing Report count:" + Missing.Count);
                        }

                        if (writeReport == true)
                        {
                            report.WriteLine("");
                            report.WriteLine("Get Missing Reports.");
                            report.WriteLine("-------------------------------");
                        }

                        int Missing_i;
                        //Now we have to get the missing packets
                        for (Missing_i = 0; Missing_i < Missing.Count; Missing_i++)
                        {
                            int MissedReportNumber = Missing[Missing_i];

                            byte[] RetransmitReportOne;//For Swing, we need to make a change;

                            if (Core.PID == (uint)XPDeviceProduct.Swing)
                            {
                                RetransmitReportOne = new byte[]{0xB7, (Byte)(MissedReportNumber >> 16),
                                    (Byte)((MissedReportNumber & 0xFF00) >> 8),
                                    (Byte)(MissedReportNumber & 0xFF)};
                            }
                            else
                            {
                                RetransmitReportOne = new byte[]{0xB7, (Byte)(MissedReportNumber >> 8), 
                                    (Byte)(MissedReportNumber & 0xFF) };
                            }

                            if (writeReport == true)
                            {
                                report.Write("Get Missing Report: ReportNumber=" + MissedReportNumber + "...");
                            }

                            // Reports are requested one at a time. Each request waits for its
                            // reply before the next is sent, and the first wrong or missing reply
                            // aborts the whole download.
                            this.SendUSBCommand(RetransmitReportOne);//Informing devices which Packet shoule be resent

                            DebugString("readSingleReportFromDevice()");
                            //The expected data frame recieved from hardware is: 00 B7 00 01 00 01 51 03 82 02 .... 20 05 62 A7 
                            byte[] retransmited = readSingleReportFromDevice();
                            if (retransmited != null)
                            {
                                int retransmitReportNumber;
                                if(Core.PID == (uint)XPDeviceProduct.Swing)
                                {
                                    retransmitReportNumber = (retransmited[1] << 16) + (retransmited[2] << 8) + retransmited[3];
                                    
                                    if(retransmitReportNumber != MissedReportNumber)
                                    {
                                    	throw new PegasusPenException("Download Error. Packet Retransmission failed! (Recieved Packet Number is Wrong)");
                                    }
                                    
                                    Array.Copy(retransmited, 4, DataBuffer, (retransmitReportNumber -1) * 61, 61);
                                }
                                else
                                {
                                    retransmitReportNumber = (retransmited[1] << 8) + retransmited[2];
                                    
                                    if(retransmitReportNumber != MissedReportNumber)
                                    {
                                    	throw new PegasusPenException("Download Error. Packet Retransmission failed! (Recieved Packet Number is Wrong)");
                                    }
                                    
                                    Array.Copy(retransmited, 3, DataBuffer, (retransmitReportNumber -1) * 62, 62);
                                }
                                if (writeReport == true)
                                {
                                    report.WriteLine("Done.");
                                }

                                // Each recovered report counts as one full raw report toward
                                // progress.
                                DownloadCounter += InputReportLength;
                                RaiseDownloadProgressEvent((DownloadCounter * 100) / DownloadSize);
                            }else{
                                throw new PegasusPenException("Download Error. Packet Retransmission failed! (Device didn't respond)");
                            }

                        }

                        if (writeReport == true)
                        {
                            report.WriteLine("Finished dowload missing reports.");
                        }
                    }
                    finally
                    {
                        // The closing acknowledgement is sent even when a retransmission throws,
                        // so the device leaves its download state.
                        SendUSBCommand(DownloadAck);
                    }
                }
                finally
                {
                    // Runs on every path, including exceptions, so the read thread resumes normal
                    // parsing.
                    UsbDownloadState = UsbDownloadState.None;
                    HoldAsyncRead = false;
                }

            }
            else
            {
                //didn't receive response to the download command

                if (writeReport == true)
                {
                    report.WriteLine("UsbDownloadState != UsbDownloadState.Downloading. raise an exception!");
                }

                throw new PegasusPenException("Download Error. Pen device didn't respond to Download Command.");
            }


            //all good
            if (writeReport == true)
            {
                report.WriteLine("");
                report.WriteLine("DataBuffer Dump");
                report.WriteLine("------------------------------------------------");
            }

            byte[] oneDataPacket = new byte[62];
            //For Printout
            for (int j = 0; j < DownloadReportCount; j++)
            {
                Array.Copy(DataBuffer, j * 62, oneDataPacket, 0, 62);

                if (writeReport == true)
                {
                    report.WriteLine(ByteArrayToHexString(oneDataPacket));
                }                
            }

            if (writeReport == true)
            {
                report.WriteLine("");
                report.WriteLine("Create a Notebook object from the DataBuffer");
                report.WriteLine("------------------------------------------------");
            }

            // The notebook is built from DataBuffer, indexed by report number.
            Core.notebook = new Notebook(DataBuffer, ((int)Core.PID));

        }

        public bool SetTabletAndPenMode(byte tabletModeValue, byte penModeValue)
        {

            TabletAndPenModeCommand[2] = penModeValue;
            TabletAndPenModeCommand[3] = tabletModeValue;
            SendUSBCommand(TabletAndPenModeCommand);
            return true;
        }

        public void SetDeviceID(int DeviceID)
        {
            // IntToByteArray fills command bytes 2 to 5.
            Array.Copy(Core.IntToByteArray(DeviceID), 0, SetDeviceIDCommand, 2, 4);

            //send and wait for the response
            byte[] response = PerformUSBCommand(SetDeviceIDCommand);
            // No reply, or any positive status from the device, raises PegasusPenException.
            if (response == null)
            {
                throw new PegasusPenException("No reply from device while setting the DeviceID.");
            }
            int result = ParseUSBCommandResponse(response);
            if (result > 0)
            {
                throw new PegasusPenException("Error " + result.ToString() + " Returned from device while setting the DeviceID.");
            }
        }

        public int GetDeviceID()
        {
            //send and wait for the response
            byte[] response = PerformUSBCommand(GetDeviceIDCommand);
            if (response != null)
            {
                return ParseUSBCommandResponse(response);
            }
            else
            {
                // -1 means no reply within the timeout.
                return -1;
            }
        }

        public void ClearDeviceID()
        {
            //send and wait for the response
            byte[] response = PerformUSBCommand(ClearIDCommand);
            if (response == null)
            {
                throw new PegasusPenException("No reply from device while clearing the DeviceID.");
            }
            int result = ParseUSBCommandResponse(response);
            if (result > 0)
            {
                throw new PegasusPenException("Error " + result.ToString() + " Returned from device while clearing the DeviceID.");
            }
        }

        public byte[] GetDeviceChipID()
        {
            byte[] rValue = PerformUSBCommand(GetDeviceChipIDCommand);
            // Twelve zero bytes are returned when there is no valid 81 D3 reply.
            byte[] returnedValue = new byte[12];
            if ((rValue != null) && (rValue[0] == 0x81) && (rValue[1] == 0xD3))
            {
                Array.Copy(rValue, 2, returnedValue, 0, 12);
            }
            return returnedValue;
        }

        /// <summary>
        /// Closes the connection to the tablet
        /// </summary>
        public void Close()
        {
            //not supported.                        
        }

        
        /// <summary>
        /// Sends the essential data used to convert pen to tablet coordinates to the penn
        /// and retrieves coordinates that have been converted.
        /// </summary>
        /// <param name="X">Test X Coordinate</param>
        /// <param name="Y">Test Y Coordinate</param>
        /// <returns></returns>
        public System.Drawing.Point TestPenToTablet(int X, int Y)
        {
            // Only the low 16 bits of each coordinate are sent; higher bits are lost.
            TestPenToTabletCommand[2] = (byte)(X & 0x00FF);
            TestPenToTabletCommand[3] = (byte)((X & 0xFF00) >> 8);
            TestPenToTabletCommand[4] = (byte)(Y & 0x00FF);
            TestPenToTabletCommand[5] = (byte)((Y & 0xFF00) >> 8);

            byte[] result = PerformUSBCommand(TestPenToTabletCommand);

            System.Drawing.Point returnedValue = new System.Drawing.Point();
            
            // The reply holds the converted point as little-endian 16-bit values at bytes 6 to 9,
            // followed by six 32-bit calibration values. A null reply, after a timeout, throws
            // here.
            returnedValue.X = result[6] + (result[7] << 8);
            returnedValue.Y = result[8] + (result[9] << 8);

            int OffsetX   = result[10] + (result[11] << 8) + (result[12] << 16) + (result[13] << 24);
            int ScaleX    = result[14] + (result[15] << 8) + (result[16] << 16) + (result[17] << 24);
            int OffsetY   = result[18] + (result[19] << 8) + (result[20] << 16) + (result[21] << 24);
            int ScaleY    = result[22] + (result[23] << 8) + (result[24] << 16) + (result[25] << 24);
            int Cos_alpha = result[26] + (result[27] << 8) + (result[28] << 16) + (result[29] << 24);
            int Sin_alpha = result[30] + (result[31] << 8) + (result[32] << 16) + (result[33] << 24);

            HIDDevice.OutputDebugString("From Device: OffsetX:" + OffsetX + "," + 
                "ScaleX:" + ScaleX + "," +
                "OffsetY:" + OffsetY + "," +
                "ScaleY:" + ScaleY + "," + 
                "Cos" + '\u03B1' + ":" + Cos_alpha + "," +
                "Sin" + '\u03B1' + ":" + Sin_alpha);
            
            return returnedValue;
        }

        
        public void SendGetVersionCommand()
        {
            SendUSBCommand(GetVersionCommand);
        }

        /// <summary>
        /// Erases all notes from the device.
        /// </summary>
        /// <returns></returns>
        public bool Erase()
        {
            SendUSBCommand(EraseCommand);
            
            // Gives the device time to erase before the size is checked again.
            Thread.Sleep(100);

            // Only a size of 0 counts as success. GetNotesSize also returns 0 when the device
            // gives no header, so a silent device also yields true.
            return GetNotesSize() == 0;
        }

        /// <summary>
        /// Gets the size of all notes on the device.
        /// </summary>
        /// <returns>The size in bytes of all notes on the device.
        /// Returns 0 if cannot complete.</returns>
        public int GetNotesSize()
        {
            int notesSize = 0;

            DownloadManualResetEvent.Reset();
            SendUSBCommand(DownloadCommand);

            DownloadManualResetEvent.WaitOne(1000);

            if (UsbDownloadState == UsbDownloadState.Downloading)
            {
			          try
				        {
                    notesSize = InputReportLength * DownloadReportCount;
                    // The NACK declines the transfer, so only the size is learned.
                    SendUSBCommand(DownloadNack); //Dont want to retrieve those bytes.
				        }
				        finally
				        {
                    UsbDownloadState = UsbDownloadState.None;
                    HoldAsyncRead = false;
				        }				
            }

            return notesSize;
        }

        /// <summary>
        /// Gets the number of emails/notes present on the device.
        /// </summary>
        /// <returns>The number of emails/notes present on the device.
        /// Returns -1 if unable to determine the number of emails.</returns>
        public int GetNumberOfNotes()
        {
            byte[] response = PerformUSBCommand(GetNoteCountCommand);
            
            // Only 81 C0 (16-bit) and 81 C1 (32-bit) replies are accepted. Anything else,
            // including no reply, gives -1.
            if ((response != null) && (response[0] == (byte)0x81))
            {
                if ((response[1] == (byte)0xc0) || (response[1] == (byte)0xc1))
                {
                    return ParseUSBCommandResponse(response);
                }
            }

            return -1;
        }

        /// <summary>
        /// Sets the date/time on the pen-top computer
        /// </summary>
        public void SetDateTime()
        {
            //get the number of minutes since January 1, 2008
            //24 bit number 65534 days = 8.68x10^7 minutes
            int minutesSince20080101 = (int)DateTime.Now.Subtract(new DateTime(2008, 1, 1)).TotalMinutes;

            // Little-endian minute count. For example, 0x012345 is sent as 45 23 01 00.
            SetDateTimeCommand[2] = (byte)(minutesSince20080101 & 0x000000FF);
            SetDateTimeCommand[3] = (byte)((minutesSince20080101 & 0x0000FF00) >> 8);
            SetDateTimeCommand[4] = (byte)((minutesSince20080101 & 0x00FF0000) >> 16);
            SetDateTimeCommand[5] = (byte)(((long)minutesSince20080101 & 0xFF000000) >> 24);
            
            //just send it, no response for this command
            SendUSBCommand(SetDateTimeCommand);
        }

        /// <summary>
        /// Sends calibration information. Use this method if you are performing
        /// simultaneous pen and tablet calibration.
        /// </summary>
        /// <param name="PenCoordinates">Penside calibration coordinates. Collected by PegCalibrator.GetPenCalibrationPoint().</param>
        /// <param name="TabletCoordinates">Tablet calibration coordinates. Supplied by calibration application.</param>
        public void SetCalibration(System.Drawing.Point[] PenCoordinates, System.Drawing.Point[] TabletCoordinates)
        {
            //perform the calibration
            SetCalibrationCommand[2] = (byte)0;
            // These masks keep only 4 bits, and the right shift by 8 of a 4-bit mask always gives
            // 0. SetCalibrationCommand has six bytes, so writing bytes 6 and 7 throws
            // IndexOutOfRangeException before anything is sent.
            SetCalibrationCommand[3] = (byte)(PenCoordinates[0].X & 0x0F);
            SetCalibrationCommand[4] = (byte)((PenCoordinates[0].X & 0xF0) >> 8);
            SetCalibrationCommand[5] = (byte)(PenCoordinates[0].Y & 0x0F);
            SetCalibrationCommand[6] = (byte)((PenCoordinates[0].Y & 0xF0) >> 8);
            SetCalibrationCommand[7] = (byte)0;
            SendUSBCommand(SetCalibrationCommand);

            SetCalibrationCommand[2] = (byte)0;
            SetCalibrationCommand[3] = (byte)(TabletCoordinates[0].X & 0x0F);
            SetCalibrationCommand[4] = (byte)((TabletCoordinates[0].X & 0xF0) >> 8);
            SetCalibrationCommand[5] = (byte)(TabletCoordinates[0].Y & 0x0F);
            SetCalibrationCommand[6] = (byte)((TabletCoordinates[0].Y & 0xF0) >> 8);
            SetCalibrationCommand[7] = (byte)0;
            SendUSBCommand(SetCalibrationCommand);

            SetCalibrationCommand[2] = (byte)0;
            SetCalibrationCommand[3] = (byte)(PenCoordinates[1].X & 0x0F);
            SetCalibrationCommand[4] = (byte)((PenCoordinates[1].X & 0xF0) >> 8);
            SetCalibrationCommand[5] = (byte)(PenCoordinates[1].Y & 0x0F);
            SetCalibrationCommand[6] = (byte)((PenCoordinates[1].Y & 0xF0) >> 8);
            SetCalibrationCommand[7] = (byte)0;
            SendUSBCommand(SetCalibrationCommand);

            SetCalibrationCommand[2] = (byte)0;
            SetCalibrationCommand[3] = (byte)(TabletCoordinates[1].X & 0x0F);
            SetCalibrationCommand[4] = (byte)((TabletCoordinates[1].X & 0xF0) >> 8);
            SetCalibrationCommand[5] = (byte)(TabletCoordinates[1].Y & 0x0F);
            SetCalibrationCommand[6] = (byte)((TabletCoordinates[1].Y & 0xF0) >> 8);
            // A 1 in the last field marks the final point of the four-step sequence.
            SetCalibrationCommand[7] = (byte)1;
            SendUSBCommand(SetCalibrationCommand);

            //it sends nothing back...
        }

        public void SetCalibration(int ScaleX, int OffsetX, int ScaleY, int OffsetY, int Cos_α, int Sin_α)
        {
            SendCalibrationSpecifiedValue(0xCA, OffsetX);
            SendCalibrationSpecifiedValue(0xCB, ScaleX);
            SendCalibrationSpecifiedValue(0xCC, OffsetY);
            SendCalibrationSpecifiedValue(0xCD, ScaleY);
            SendCalibrationSpecifiedValue(0xCE, Cos_α);
            SendCalibrationSpecifiedValue(0xCF, Sin_α);
        }

        public void SetCalibration(System.Drawing.Drawing2D.Matrix TransformMatrix)
        {
            // Short pauses space out the six writes.
            Thread.Sleep(10);
            // The matrix scale elements are sent as fixed-point values times 10000; for example,
            // 1.25 is sent as 12500. Elements 4 and 5 are sent truncated, with no scaling.
            SendCalibrationSpecifiedValue(0xCA, (int)(TransformMatrix.Elements[0] * 10000));//x
            Thread.Sleep(10);
            SendCalibrationSpecifiedValue(0xCB, (int)(TransformMatrix.Elements[2] * 10000));//x
            Thread.Sleep(10);
            SendCalibrationSpecifiedValue(0xCC, (int)(TransformMatrix.Elements[1] * 10000));//y
            Thread.Sleep(10);
            SendCalibrationSpecifiedValue(0xCD, (int)(TransformMatrix.Elements[3] * 10000));//y
            Thread.Sleep(10);
            SendCalibrationSpecifiedValue(0xCE, (int)TransformMatrix.Elements[4]);//Rotation Cos
            Thread.Sleep(10);
            SendCalibrationSpecifiedValue(0xCF, (int)TransformMatrix.Elements[5]);//Rotation Sin
            Thread.Sleep(10); 
        }

        public void SendCalibrationSpecifiedValue(byte CalibrationCommand, int Value)
        {

            // Byte 1 selects which calibration value is set, and bytes 2 to 5 carry the value
            // little-endian. The template is static and shared with the point-based overload.
            SetCalibrationCommand[1] = CalibrationCommand;
            SetCalibrationCommand[2] = (byte)(Value & 0xFF);
            SetCalibrationCommand[3] = (byte)(((Value & 0xFF00) >> 8) & 0xFF);
            SetCalibrationCommand[4] = (byte)(((Value & 0xFF0000) >> 16) & 0xFF);
            SetCalibrationCommand[5] = (byte)(((Value & 0xFF000000) >> 24) & 0xFF);

            // Send the Command Value
            SendUSBCommand(SetCalibrationCommand);
        }

        public void SendOSCommand(byte osVersion)
        {
            SetOSCommand[3] = osVersion;
            SendUSBCommand(SetOSCommand);
        }

        public void DisconnectDevice()
        {
            SendUSBCommand(DisconnectCommand);
        }
        #endregion  // Public Methods
    }
}
