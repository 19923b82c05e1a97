using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// Generate MTF source file
    /// </summary>
    #pragma warning disable 612,618
    public class TextGen : CodeGen
    {
        public TextGen(IPattern pattern, TextWriter target) : this(pattern, target, null)
        {
        }

        public TextGen(IPattern pattern, TextWriter target, Options options) : base(pattern, options)
        {
            _target = target;
        }

        public override void Generate()
        {
            // The header has to come before the pattern block in the output file.
            GenerateHeader();
            GenerateVectorBlock();
        }

        /// <summary>
        /// Writes pattern header, which consists of optional comments, version, declarations of imports, exports, timesets, scan_in, and scan_out
        /// </summary>
        protected void GenerateHeader()
        {
            if (Options.GenerateHeaderComments)
            {
                GenerateComments(Pattern.HeaderComments, false);
                _target.WriteLine();
            }
            _target.WriteLine(@"file_format_version " + Pattern.Version + ";");
            GenerateDeclaration("export", Pattern.Exports.Items);
            GenerateDeclaration("import", Pattern.CalculateImports());
            GenerateDeclaration("timeset", Pattern.TimeSets);

            GenerateDeclaration("scan_in", Pattern.GetPinIndicesOfType(PinType.ScanInput).Select(index => Pattern.GetPinName(index)));
            GenerateDeclaration("scan_out", Pattern.GetPinIndicesOfType(PinType.ScanOutput).Select(index => Pattern.GetPinName(index)));
        }

        /// <summary>
        /// Writes declaration list (like export, import, timeset, scan_in, scan_out) items in a comma-separated list on a single line
        /// </summary>
        protected void GenerateDeclaration(string declarationKeyword, IEnumerable<string> declarationItems)
        {
            // The sequence is materialized once, so a lazy projection such as the scan pin name
            // Select is enumerated only once.
            var declarationItemsList = declarationItems.ToList();
            if (declarationItemsList.Count > 0)
            {
                GenerateCommaSeparatedList(declarationKeyword, declarationItemsList);
                // An empty list writes nothing, not even the keyword or ";", so that declaration
                // is left out of the header.
                _target.WriteLine(';');
            }
        }

        /// <summary>
        /// Writes the vector/pattern block
        /// </summary>
        protected void GenerateVectorBlock()
        {
            _target.WriteLine();

            // write either the pattern or keep_alive_pattern word 
            _target.Write(Pattern.IsKeepAlivePattern ? @"keep_alive_pattern" : @"pattern");

            // write space and pattern name
            _target.Write(@" {0} ", Pattern.PatternName);

            // The parenthesized pin list sits between the pattern name and '{', and is left out
            // when there are no pin items.
            GeneratePinItemList();

            _target.WriteLine('{');
            GenerateVectorStatements();
            _target.WriteLine('}');
        }

        /// <summary>
        /// Writes pin item name list
        /// </summary>
        protected void GeneratePinItemList()
        {
            if (Pattern.PinItems.Count > 0)
            {
                // format a descriptive list of the PinItems accompanying the token at the pattern name
                List<string> pinItemNameStrings = new List<string>();
                foreach (PinItem pinItem in Pattern.PinItems)
                {
                    StringBuilder pinNameText = new StringBuilder(pinItem.Name);
                    // The format enum's underlying value is written directly as the character
                    // after ':'. Binary items get no suffix.
                    if (pinItem.Format != PinGroupFormat.Binary) // Non-binary formatting of pin states prefixes the token with ':'
                    {
                        pinNameText.Append(":" + (char) pinItem.Format);
                    }

                    pinItemNameStrings.Add(pinNameText.ToString());
                }

                _target.Write('(');
                // An empty prefix writes just the names with no keyword or leading space.
                GenerateCommaSeparatedList("", pinItemNameStrings);
                _target.WriteLine(")");
            }
        }

        /// <summary>
        /// Writes pattern statements (which consist of vector labels, edge multipliers, and vector data)
        /// </summary>
        protected void GenerateVectorStatements()
        {
            // There are two leading columns (opcode with label, timeset), then one column per pin
            // item.
            int[] columnWidths = new int[Pattern.PinItems.Count + 2];
            int[][] vectorEdgeX = new int[Pattern.PinItems.Count][];
            int scanVectorColumnWidth;

            for (int pinItemIndex = 0; pinItemIndex < Pattern.PinItems.Count; pinItemIndex++)
            {
                int pinCount = Pattern.PinItems[pinItemIndex].GetTotalPinCount();
                vectorEdgeX[pinItemIndex] = new int[pinCount];

                for (int pinIndex = 0; pinIndex < vectorEdgeX[pinItemIndex].Length; pinIndex++)
                {
                    // Default to 1x to be overwritten by the function where it needs a multiplier to edge based formats such as RTO.
                    vectorEdgeX[pinItemIndex][pinIndex] = 1;
                }
            }

            // column for the command micro-opcode and its new label
            columnWidths[0] = 30;
            // column for time set
            columnWidths[1] = Pattern.GetLargestVectorTimeSetLength();

            // column for remaining data
            for (int pinItemIndex = 0; pinItemIndex < Pattern.PinItems.Count; pinItemIndex++)
            {
                int width = Pattern.GetLargestVectorFormattedPinItemLength(pinItemIndex);
                if (Pattern.MaxEdgeMultiplierUsed > 1)
                {
                    // This varies depending on pin character with RTO. "1 2" for example. Or sometimes "0nsRTZ"
                    width = (Pattern.PinItems[pinItemIndex].GetTotalPinCount()*2);
                }

                // Last digital pin item requires then needs minimal extra size if the EndRow doesn't WriteLIne.
                if (pinItemIndex == Pattern.PinItems.Count - 1)
                {
                    // Leaves room for the ";" appended to the last pin item's states on each row.
                    width++;
                }

                columnWidths[pinItemIndex + 2] = width;
            }

            // Starts at 1 so the name column never has zero width, even when there are no scan
            // pins.
            scanVectorColumnWidth = 1;
            foreach (var scanPinIndex in Enumerable.Range(0, Pattern.PinCount).Where(pinIndex => Pattern.IsScanPin(pinIndex)))
            {
                string pinName = Pattern.GetPinName(scanPinIndex);
                scanVectorColumnWidth = Math.Max(scanVectorColumnWidth, pinName.Length);
            }

            // Scan rows use their own columns: a 2-wide indent, the widest scan pin name, then the
            // data.
            TextColumnWriter scanTextColumnWriter = new TextColumnWriter(_target, new int[] {2, scanVectorColumnWidth});
            TextColumnWriter textColumnWriter = new TextColumnWriter(_target, columnWidths);

            for (int vectorIndex = 0; vectorIndex < Pattern.VectorCount; vectorIndex++)
            {
                bool foundVectorWithNewEdgeX;
                // vectorEdgeX lives across all iterations and is handed to GetEdgeX by ref each
                // time. The markers row and the extra-row count below read whatever it holds
                // afterwards.
                GetVectorEdgeX(vectorIndex, vectorEdgeX, out foundVectorWithNewEdgeX);
                // The first vector always gets a markers row when any multiplier above 1 is used
                // anywhere in the pattern. After that, a row is written only when GetEdgeX reports
                // a change for some pin item.
                if ((vectorIndex == 0 && Pattern.MaxEdgeMultiplierUsed > 1) || foundVectorWithNewEdgeX)
                {
                    // Write out the edge values in row with left column "Edge"
                    GenerateEdgeXMarkersRow(textColumnWriter, vectorEdgeX);
                }

                // If option on, have a comment on a line(s) before the actual line to prevent extra commentss inserted.
                string[] vectorComments = null;
                string vectorComment = Pattern.GetVectorComment(vectorIndex, 0);
                if (!string.IsNullOrEmpty(vectorComment))
                {
                    // because somebody removes empty strings from the ends of this array, we will require a non-null non-empty string to accompany this function to not do a split unnecessarily.
                    vectorComments = vectorComment.Split(new []{"\r\n", "\n"}, StringSplitOptions.None);
                }

                // write comment if present
                if (Options.GenerateVectorComments && vectorComments != null && vectorComments.Length > 1)
                {
                    GenerateComments(vectorComments, false);
                }

                // write vector label if it has a non-null value
                if (!String.IsNullOrEmpty(Pattern.GetVectorLabel(vectorIndex)))
                {
                    // A label takes its own line, above the vector row it names.
                    _target.WriteLine(Pattern.GetVectorLabel(vectorIndex) + @":");
                }

                var opcode = Pattern.GetVectorCommand(vectorIndex);
                // A vector without a command still writes an empty cell so the following columns
                // stay aligned.
                textColumnWriter.WriteNextColumnValue(opcode == null ? String.Empty : opcode.FullOpcodeAsString());
                textColumnWriter.WriteNextColumnValue(Pattern.GetVectorTimeSet(vectorIndex));
                for (int pinItemIndex = 0; pinItemIndex < Pattern.PinItems.Count; pinItemIndex++)
                {
                    string pinItemPinStates = Pattern.GetPinItemPinStatesForReverseCompiling(vectorIndex, -1, pinItemIndex, 0);
                    if (pinItemIndex == Pattern.PinItems.Count - 1)
                    {
                        pinItemPinStates += @";";
                    }
                    textColumnWriter.WriteNextColumnValue(pinItemPinStates);
                }

                // write end of line comment if option on
                if (Options.GenerateVectorComments && vectorComments != null && vectorComments.Length == 1)
                {
                    textColumnWriter.WriteNextColumnValue(@"// " + vectorComments[0]);
                }

                textColumnWriter.EndRow();

                // This is the largest multiplier over all pins of all pin items, or 1 when there
                // are no pin items. With per-pin values {1,2} and {1} it is 2, so one extra row
                // (edgeX 1) follows the base row. A value of 1 writes no extra rows.
                int vectorEdgeXMax = vectorEdgeX.SelectMany(x => x).MaxOrDefault(1);
                WriteAdditionalEdgeMultiplierRowsIfAny(textColumnWriter, vectorIndex, vectorEdgeXMax);

                WriteScanDataBlockIfAny(scanTextColumnWriter, vectorIndex);
            }
        }

        /// <summary>
        /// Writes any additional comments and pin state data turned on by one or more expanded edges for RTO formatting
        /// </summary>
        private void WriteAdditionalEdgeMultiplierRowsIfAny(TextColumnWriter textColumnWriter, int vectorIndex, int vectorEdgeXMax)
        {
            // Start at 1, because 0 is been written by the base vector.
            for (var edgeX = 1; edgeX < vectorEdgeXMax; edgeX++)
            {
                // If option on, have a comment on a line(s) before the actual line to prevent extra commentss inserted.
                string[] vectorComments = null;
                // Edge index 0 belongs to the base vector row, so extra rows ask for their own
                // comment by edgeX.
                var vectorComment = Pattern.GetVectorComment(vectorIndex, edgeX);
                if (!string.IsNullOrEmpty(vectorComment))
                {
                    // because somebody removes empty strings from the ends of this array, we will require a non-null non-empty string to accompany this function to not do a split unnecessarily.
                    vectorComments = vectorComment.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                }
                // write comment if present
                if (Options.GenerateVectorComments && vectorComments != null && vectorComments.Length > 1)
                {
                    GenerateComments(vectorComments, false);
                }

                // Write the cpu & timeset column as empty.
                textColumnWriter.WriteNextColumnValue(string.Empty);
                // Empty opcode and timeset cells keep the expanded edge's pin states under the
                // base row's pin columns.
                textColumnWriter.WriteNextColumnValue(string.Empty);
                for (var pinItemIndex = 0; pinItemIndex < Pattern.PinItems.Count; pinItemIndex++)
                {
                    // The last argument selects which expanded edge's states are written, where
                    // the base row used 0.
                    var pinItemPinStates = Pattern.GetPinItemPinStatesForReverseCompiling(vectorIndex, -1, pinItemIndex, edgeX);
                    if (pinItemIndex == Pattern.PinItems.Count - 1)
                    {
                        pinItemPinStates += @";";
                    }
                    textColumnWriter.WriteNextColumnValue(pinItemPinStates);
                }

                // write end of line comment if option on
                if (Options.GenerateVectorComments && vectorComments != null && vectorComments.Length == 1)
                {
                    textColumnWriter.WriteNextColumnValue(@"// " + vectorComments[0]);
                }

                textColumnWriter.EndRow();
            }
        }

        // in the old days when we would capture upto 32 samples per line (TWPS) we want to break
        // scan data into chunks of about 32 cycle. We need to do this since patgen
        // might choke on a very long line. TDCS has a 512 bits wide fe_scan_out_data,
        // so potentially a single vector could have all 512 bit populated! We chunk it
        // now at 90. We do this chunking for the scan out expects. This may or may not be
        // required for scans, but there is no harm.
        private const int MaxScanDataPinStatesPerLine = 90;

        /// <summary>
        /// Writes scan data block if this vector contains scan data
        /// </summary>
        private void WriteScanDataBlockIfAny(TextColumnWriter textColumnWriter, int vectorIndex)
        {
            if (Pattern.IsScanVector(vectorIndex))
            {
                int scanCount = Pattern.GetVectorScanCount(vectorIndex);

                // The scan block opens on its own row after the vector row and any extra edge
                // rows, and closes below with "};".
                textColumnWriter.WriteNextColumnValue("{");
                textColumnWriter.EndRow();
                foreach (var scanPinIndex in Enumerable.Range(0, Pattern.PinCount).Where(pinIndex => Pattern.IsScanPin(pinIndex)))
                {
                    string pinName = Pattern.GetPinName(scanPinIndex);
                    int effectiveEdgeX = Pattern.GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, scanPinIndex);

                    // iterate over bits in scan vector data and convert to text
                    for (int index = 0; index < scanCount;)
                    {
                        // align pin name in the second column
                        textColumnWriter.WriteNextColumnValue(string.Empty);
                        // The pin name appears only on the pin's first chunk. Later chunks leave
                        // that column blank so their data lines up under it.
                        textColumnWriter.WriteNextColumnValue(index == 0 ? pinName : string.Empty);

                        // Each chunk holds at most 90 / effectiveEdgeX scan vectors, so expanded
                        // edges don't make a line longer. For example, with a multiplier of 2 a
                        // line holds 45 states, and scanCount 100 is written as chunks of 45, 45
                        // and 10.
                        int count = Math.Min(scanCount - index, MaxScanDataPinStatesPerLine / effectiveEdgeX);

                        // write pattern data characters
                        string scanDataStates = Pattern.GetScanPinStatesForScanItemsForReverseCompiling(vectorIndex, index, pinName, count);
                        index += count;
                        // Only the last chunk of a scan pin ends with ";". Earlier chunks continue
                        // the same pin's data on the next line.
                        if (index >= scanCount)
                        {
                            scanDataStates += @";";
                        }
                        textColumnWriter.WriteNextColumnValue(scanDataStates);

                        textColumnWriter.EndRow();
                    }
                }

                textColumnWriter.WriteNextColumnValue(@"};");
                textColumnWriter.EndRow();
            }
        }

        /// <summary>
        /// Gets the vector edge x or multiplier, and whether it has changed since the previous vector.
        /// </summary>
        private void GetVectorEdgeX(int vectorIndex, int[][] pinItemPerPinEdgeX, out bool hasChanged)
        {
            // This is true when at least one pin item reports a change, and false when there are
            // none.
            hasChanged = false;
            for (var pinItemIndex = 0; pinItemIndex < Pattern.PinItems.Count; pinItemIndex++)
            {
                bool pinItemHasChanged;
                Pattern.GetEdgeX(vectorIndex, pinItemIndex, ref pinItemPerPinEdgeX[pinItemIndex], out pinItemHasChanged);

                if (pinItemHasChanged)
                {
                    hasChanged = true;
                }
            }
        }

        /// <summary>
        /// Generate a row that specifies a multiplier for the subsequent vectors.  This may be required
        /// when there is strict format algorithms on the test system with leading & lagging edge format
        /// characters called RTO.  So the layout will be such that the first "half" of the expanded
        /// rows will show the leading edge pin chracter, and the second "half" will show the lagging.
        /// </summary>
        private void GenerateEdgeXMarkersRow(TextColumnWriter textColumnWriter, int[][] vectorEdgeX)
        {
            // add a little blank line to help differentiate the changing multiplier.
            // writing a new line prevents column location.
            textColumnWriter.EndRow();

            textColumnWriter.WriteNextColumnValue(@".edge_multiplier");
            textColumnWriter.WriteNextColumnValue(string.Empty);

            for (var pinItemIndex = 0; pinItemIndex < vectorEdgeX.Length; pinItemIndex++)
            {
                string multipliers = string.Empty;
                // This builds a string for both pins of a given pin item, the dictionary never had an
                // entry for an edge at not "0" so it will write out bot pins.
                foreach (var x in vectorEdgeX[pinItemIndex])
                {
                    // Building a stream of repeated "2x" for "2 pins". There could be 512 pins.
                    multipliers += string.Format("{0}x", x);
                }

                // vectorEdgeX was sized from PinItems.Count, so this picks out the last column,
                // which takes the ";".
                if (pinItemIndex == Pattern.PinItems.Count - 1)
                {
                    multipliers += ";";
                }
                textColumnWriter.WriteNextColumnValue(multipliers);
            }
            textColumnWriter.EndRow();
        }

        /// <summary>
        /// Write comma-separated list header (i.e. timeset, export, import, vector pin item names, etc.)
        /// </summary>
        protected void GenerateCommaSeparatedList(string prefix, IReadOnlyList<string> list)
        {
            if (!String.IsNullOrEmpty(prefix))
            {
                _target.Write(prefix + @" ");
            }
            _target.Write(String.Join(@", ", list));
        }

        /// <summary>
        /// Write comments in the pattern body
        /// </summary>
        protected void GenerateComments(IList<string> comments, bool indentFirst = true)
        {
            // Only the first comment line gets the leading space, and only when there is at least
            // one line.
            if (indentFirst && comments.Count > 0)
            {
                _target.Write(@" ");
            }
            foreach (var str in comments)
            {
                _target.WriteLine(String.IsNullOrEmpty(str) ? @"//" : (@"// " + str));
            }
        }

        private readonly TextWriter _target;

        #pragma warning restore 612,618
    }
}
