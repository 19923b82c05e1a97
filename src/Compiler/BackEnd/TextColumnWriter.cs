using System;
using System.IO;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// This textwriter class writes into textual columns
    /// Because text editors treat tab settings differently, setting column widths via
    /// tabs in text works pretty well for ML source.
    /// </summary>
    internal class TextColumnWriter
    {
        /// <summary>
        /// Column starts are fixed here from the widths. A row may hold at most columnWidths.Length
        /// + 1 values; the last value starts after the full width.
        /// </summary>
        public TextColumnWriter(TextWriter textWriter, Int32[] columnWidths)
        {
            _target = textWriter;

            // column locations next known (at least one alignment is known to check for)
            _columnStartLocations = new Int32[columnWidths.Length + 1];

            // Field initializers have already run, so the tab stop of 4 and the full-stop gap
            // apply here. Widths {5, 8} give starts {0, 12, 24}: 5 rounds up to 8 and the gap
            // makes it 12, then 12 + 8 = 20 is already a stop, so it moves to 24.
            var location = _indentVectors ? _tabStopMultiple : 0;
            for (var i = 0; i < columnWidths.Length; i++)
            {
                _columnStartLocations[i] = location;
                location += columnWidths[i];
                AlignLocationToNextTabStopMultiple(ref location);
            }

            // store the fact that the last column should have a start location based on the complete
            // width, even though we might not need any additional columns.
            _columnStartLocations[_columnStartLocations.Length - 1] = location;
        }

        /// <summary>
        /// Write the calculations of tabs required to advance to a column w.r.t. last written location
        /// </summary>
        private void WriteTabsToAlignToLocation(Int32 desiredLocation, ref Int32 currentLocation)
        {
            // align to location requires at least one tab to be written (if not at an exact location already) in case they want the full tab stop gap.
            if (desiredLocation - currentLocation <= 0)
            {
                // The previous value reached or passed this column's start, so move on to the next
                // tab stop instead. This way the separator is never empty.
                desiredLocation = currentLocation;
                AlignLocationToNextTabStopMultiple(ref desiredLocation);
            }

            var numSpacesOrCharactersToWrite = desiredLocation - currentLocation;

            // Figure out what amount of tabs to write to get there. Most often there will only
            // be one or two, which is desired behavior all together.
            var numTabs = numSpacesOrCharactersToWrite/_tabStopMultiple;
            // Every target is a tab-stop multiple, so rounding up matches what an editor does.
            // From 10 to 16 is 6 characters but 2 tabs: one to 12, then one to 16.
            if (numSpacesOrCharactersToWrite % _tabStopMultiple != 0)
            {
                numTabs++;
            }

            if (_useSpacesInsteadOfTabs)
            {
                _target.Write(new string(' ', numSpacesOrCharactersToWrite));
            }
            else
            {
                _target.Write(new string('\t', numTabs));
            }

            // This tracks the displayed column, not the number of characters written.
            currentLocation = desiredLocation;
        }

        /// <summary>
        /// Advances to the next location that is an expected font tab stop multiple, it will align to the required tab stop multiple, and/or advance to the next one if _makeGapBetweenColumnsAtLeastOneFullTabStop is true.
        /// </summary>
        private void AlignLocationToNextTabStopMultiple(ref Int32 location)
        {
            var mod = location % _tabStopMultiple;
            if (0 == mod)
            {
                // An exact multiple still advances a full stop, so a value that exactly fills its
                // width is still followed by a gap.
                location += _tabStopMultiple;
            }
            else
            {
                location += (_tabStopMultiple - mod);
                if (_makeGapBetweenColumnsAtLeastOneFullTabStop)
                {
                    location += _tabStopMultiple;
                }
            }
        }

        /// <summary>
        /// Write a column value, only supports adding next column value, not out-of-order.
        /// Remember to write \r\n !
        /// </summary>
        public void WriteNextColumnValue(string columnValue)
        {
            // The first value of a row gets no leading separator unless rows are indented.
            if ((_currentColumn > 0) || _indentVectors)
            {
                if (_disableColumnAlignment)
                {
                    _target.Write(_useSpacesInsteadOfTabs ? @" " : "\t");
                    // Each separator counts as one position here, even when it is a tab.
                    _currentLocation++;
                }
                else
                {
                    WriteTabsToAlignToLocation(_columnStartLocations[_currentColumn], ref _currentLocation);
                }
            }
            _target.Write(columnValue);
            _currentLocation += columnValue.Length;

            _currentColumn++;
        }

        /// <summary>
        /// End a row, which will write a new line
        /// </summary>
        public void EndRow()
        {
            _target.WriteLine();
            // Resetting both counters lets the next row start at column 0 with no leading
            // separator.
            _currentLocation = 0;
            _currentColumn = 0;
        }

        private readonly TextWriter _target;
        private readonly Int32[] _columnStartLocations;

        private Int32 _tabStopMultiple = 4;
        private bool _disableColumnAlignment;
        private bool _makeGapBetweenColumnsAtLeastOneFullTabStop = true;
        private bool _useSpacesInsteadOfTabs;
        private bool _indentVectors;
        private Int32 _currentLocation;
        private Int32 _currentColumn;
    }
}
