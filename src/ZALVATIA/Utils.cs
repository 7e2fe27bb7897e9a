using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

using UnityEngine;
using Debug = UnityEngine.Debug;


namespace ZALVATIA {
    
    public sealed class Utils {

        private static System.Random randomGenerator = new System.Random();
        private static char[] charArrayCpp = new char[] { '/', '"' };
        private static char[] charArrayDelims = new char[] { ' ', '\t', ',' };

        public static void Nop() {
            Action act = delegate() {
            };
            act();
        }
        
        // Utility function to swap two variables.
        public static void Swap<T>(ref T lhs, ref T rhs) {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        #region random stuff
        // Generate random number between 0 and MaxInt
        public static int RandomInt() {
            return randomGenerator.Next();
        }

        // Generate random number between 0 and maxVal
        public static int RandomInt( int maxVal ) {
            return randomGenerator.Next( maxVal );
        }

        // Generate random number between minVal and maxVal
        public static int RandomInt( int minVal, int maxVal ) {
            return randomGenerator.Next( minVal, maxVal );
        }

        // Generate random number between 0.0 and 1.0
        public static double RandomDouble() {
            return randomGenerator.NextDouble();
        }

        #endregion random stuff

        #region Get info about the file, product, etc

        // Convert a size in bytes to a size in Mb
        public static string SizeAsMb( uint size ) {
            return string.Format( "{0:0.00}", ((double) size / (1024 * 1024)) );
        }

        public static string AsPercent(int num,int den) {
            return string.Format("{0:0.00}",100*((double) num / (double) den));
        }

        // get the base name of the entry assembly
        public static string GetProductName()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return Path.GetFileNameWithoutExtension(entryAssembly.Location);
        }

        public static Version GetProductVersion(out string timeStamp)
        {
            // Get the version information of the calling assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version ver = assembly.GetName().Version;

            // The build number corresponds to the number of days since January 1, 2000.
            timeStamp = new DateTime(2000, 1, 1).Add(new System.TimeSpan(864000000000L * ver.Build + 20000000L * ver.Revision)).ToString();


            // NOTE: revision number corresponds to the number of 2 second
            //       intervals = 20000000 ticks, since midnight today.

            return ver;
        }
        #endregion

        #region parsing function
        /// <summary>This routine reads a command line and breaks it up into individual
        /// tokens.</summary>
        /// <remarks>It is smart about string delimiters (double quotes) and recovers
        /// quotes.  It is possible to escape a double quote by typing two double-quotes
        /// one right after the other.  It is an error to have an odd number of (non-escaped)
        /// string delimiters.</remarks>
        public static string[] SplitArgString(string commandLine, char[] extraDelims, bool preserveEmptyStrings)
        {
            string str;
            if (preserveEmptyStrings)
                str = commandLine.Replace("\"\"", "~!~");
            else
                str = commandLine;
            
            char[] chars = str.ToCharArray();
            
            int state = 0, start = 0, quoteCount = 0;
            bool sepFlag = true;
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                bool isQuote = IsQuote(c);
                bool isDelim = IsDelim(c, extraDelims);
                
                switch (state)
                {
                case 0:         // initial state
                    if (isQuote && sepFlag)
                    {
                        start = i;      // NOTE: start points at the start string delimiter
                        quoteCount = 1;
                        state = 1;
                    }
                    else
                    {
                        if (isDelim)
                        {
                            chars[i] = '\n';
                            sepFlag = true;
                        }
                        else
                        {
                            sepFlag = false;
                        }
                    }
                    break;
                    
                case 1:         // inside a string
                    if (isQuote)
                    {
                        quoteCount++;
                        if ((i == chars.Length - 1) || IsDelim(chars[i + 1], extraDelims))
                        {
                            if ((quoteCount & 1) == 0)     // check to see if even number of quotes reached (i.e. not within doubled quotes)
                            {
                                chars[start] = '\n';
                                chars[i] = '\n';
                                state = 0;
                                sepFlag = true;
                            }
                        }
                    }
                    break;
                }
            }
            string[] args = new string(chars).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (preserveEmptyStrings)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "~!~")
                        args[i] = "\"\"";
                }
            }
                
            return args;
        }

        private static bool IsQuote(char c)
        {
            return c == '"';
        }

        private static bool IsDelim(char c, char[] extraDelims)
        {
            if (Array.IndexOf<char>(charArrayDelims, c) >= 0)
                return true;
            if (extraDelims != null)
                return Array.IndexOf<char>(extraDelims, c) >= 0;
            return false;
        }
        #endregion

        #region file utils
        // Read a binary image of a file.
        public static byte[] ReadBinaryFile(string fileName)
        {
            // Read the binary image.
            FileStream inputFile = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader binReader = new BinaryReader(inputFile);
            byte[] binImage;
            try
            {
                long fileLen = (new FileInfo(fileName)).Length;
                binImage = binReader.ReadBytes((int) fileLen);
            }
            finally
            {
                inputFile.Close();
                inputFile.Dispose();
                inputFile = null;
                binReader.Close();
            }
            return binImage;
        }
        
        #endregion

        #region isValid*

        ///<summary>Test to see if a string is a valid floating-point number (using Cultural Settings).
        ///</summary>
        public static bool IsValidFloat(string str) {
            float tmp;
            return Single.TryParse(str, out tmp);
        }

        ///<summary>Test to see if a string is a valid integer number (using Cultural Settings).
        ///</summary>
        public static bool IsValidInt(string str) {
            int tmp;
            return Int32.TryParse(str, out tmp);
        }


        ///<summary>Test to see if a string is a valid identifier (i.e. composed only of characters
        /// that can make up a variable name) without regards to the type.</summary>
        public static bool IsValidIdentifier(string str) {
            Regex r = new Regex(@"[_A-Za-z][_A-Za-z0-9]*");
            Match m = r.Match(str);
            return (m.ToString() == str);
        }

        ///<summary>Test to see if a string is a valid C string (i.e. not containing quotes or slashes)</summary>
        public static bool IsValidString(string str) {
            return str.IndexOfAny(charArrayCpp) < 0;
        }
        #endregion

        public static string DeviceUniqueIdentifier() {
            return SystemInfo.deviceUniqueIdentifier;
        }

        #region exception class

        public class ZALVATIAException : Exception {
            string text;

            public ZALVATIAException(string str) : base(str) { text = str; }

            public string Text {
                get { return text; }
            }


            public static void ExceptionMsg(string msg)
            {
                string errStr;
                
                string timeStamp;
                Version ver = GetProductVersion(out timeStamp);
                errStr = "\nError\n\n" + msg +
                        "\n\nVersion\t= " + ver +
                        "\nBuilt\t= " + timeStamp +
                        "\n";
            }
        }

        #endregion


        #region Tracking file I/O errors

        ///<description> A StreamReader that tracks the line numbers, to be used
        /// when formatting and printing out error messages.
        ///</description>
        public sealed class FENLERENStreamReader : StreamReader
        {
            int lineNum;
            string fileName;
            
            public FENLERENStreamReader(string fileName) : base(fileName) {
                this.fileName = fileName;
                lineNum = 0;
            }

            public int LineNum {
                get { return lineNum; }
            }
    
            public override string ReadLine()
            {
                lineNum++;
                return base.ReadLine();
            }
    
            public void Error(string errorMsg)
            {
                throw new ZALVATIAException("File: " + fileName + "\nLine: " + lineNum.ToString() + "\n\n" + errorMsg);
            }
        }

        ///<description> A StreamWriter that tracks the line numbers, to be used
        /// when formatting and printing out error messages.
        ///</description>
        public sealed class FENLERENStreamWriter : StreamWriter
        {
            int lineNum;
            string fileName;
            
            public FENLERENStreamWriter(string fileName) : base(fileName) {
                this.fileName = fileName;
                lineNum = 0;
            }

            public int LineNum {
                get { return lineNum; }
            }
    
            public override void WriteLine(string format, object[] arg)
            {
                lineNum++;
                base.Write(format, arg);
                base.Write(CoreNewLine);
            }

            public override void WriteLine(string value)
            {
                lineNum++;
                base.Write(value);
                base.Write(CoreNewLine);
            }

            public override void WriteLine()
            {
                lineNum++;
                base.Write(CoreNewLine);
            }
    
            public void Error(string errorMsg)
            {
                throw new ZALVATIAException("File: " + fileName + "\nLine: " + lineNum.ToString() + "\n\n" + errorMsg);
            }
        }
        #endregion

        #region miscellaneous objects
        ///<summary>An object that holds a list of strings and makes sure each string is unique.</summary>
        public class UniqueStringList : List<string> {

            public UniqueStringList() : base() {}

            ///<summary>When a string is added to this list, it makes sure it is not already
            /// present, then it adds it to this list.</summary>
            public int Add(string str)
            {
                int index = IndexOf(str);
                
                if (index < 0)
                {
                    index = Count;
                    base.Add(str);
                }
                return index;
            }
        }

        ///<summary>Comparer that compares two ints in reverse order (useful
        /// when removing items from a list).</summary>
        public sealed class ReverseComparer : IComparer<int> {
            public ReverseComparer() {}
            public int Compare(int x, int y)
            {
                return -x.CompareTo(y);
            }
        }

        ///<summary>Object for timing chunks of code and profiling.</summary>
        public sealed class DebugTimeSpan
        {
            public static bool enableLogging = true;
            
            string info;
            public Stopwatch stopWatch;
            bool logCalled = false;
            
            public DebugTimeSpan(string str)
            {
                info = str;
                stopWatch = new Stopwatch();
                stopWatch.Start();
                logCalled = false;
            }
            
            ///<summary>When the DebugTimeSpan object is finalized, call Log()
            /// (if the logCalled flag is not true).</summary>
            ~DebugTimeSpan()
            {
                if (!logCalled)
                   Log();
            }
            
            ///<summary>Mark the current block of code as logged.</summary>
            public void Log()
            {
                logCalled = true;
            }
        }
        #endregion
    }

    public static class VersionControlInterface {
        public delegate bool VCAddAssetDelegate(string assetPath);
        
        public static VCAddAssetDelegate            vcAddAssetDelegate = null;

        public static bool AddAsset(UnityEngine.Object asset) { return false; }
        public static bool AddAsset(string assetPath) { return false; }
    }
}
