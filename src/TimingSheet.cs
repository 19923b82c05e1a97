/*
 * Holds an ordered list of TimeSet children along with the sheet name and comment. Save turns them
 * into a FormulaBasedTimingSheet and writes it with TimingFileWriter. Each TimeSet contributes one
 * pin edge, but rows that share a name contribute their time set data only once.
 * GetSerializedState combines the instrument-affecting timing with the formulas the time sets
 * depend on into one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public class TimingSheet : Content
	{
		private readonly OwnerComponentCollection _components;
		private string _name = string.Empty;
		private string _comment = string.Empty;

		public const string DefaultPinName = "pin_name";
		public const string DefaultTimeSetName = "tset_name";

		public delegate void TimeSetFormulaValueChangedEventHandler();
		public event TimeSetFormulaValueChangedEventHandler TimeSetFormulaValueChanged;
		/// <summary>
		/// Raises TimeSetFormulaValueChanged only when it has subscribers. TimeSet calls this when
		/// one of its formulas reports a new Value.
		/// </summary>
		public void NotifyTimeSetFormulaValueChanged()
		{
			if (TimeSetFormulaValueChanged != null)
			{
				TimeSetFormulaValueChanged();
			}
		}

		public TimingSheet()
		{
			_components = new OwnerComponentCollection(this);
		}

		public static TimingSheet Create(IElementCreateInfo elementCreateInfo)
		{
			var ret = (elementCreateInfo.Host == null) ? new TimingSheet() : elementCreateInfo.Host.CreateInstance<TimingSheet>();
			ret.Init(elementCreateInfo);
			return ret;
		}

		public override IEnumerable<Element> Components
		{
			get
			{
				return _components;
			}
		}

		public string GetSerializedState()
		{
			// The timing text and then the dependent formulas are written into the same stream.
			// Rewinding before reading is needed, because otherwise ReadToEnd starts at the end
			// and returns an empty string.
			var memoryStream = new MemoryStream();
			Save(memoryStream, instrumentAffectingSettingsOnly: true);
			// Dependencies are gathered across the formulas of every time set, so the formulas
			// those formulas depend on are written too.
			IEnumerable<Formula> allFormulasOnWhichTheseFormulasDepend = FormulaManager.Resolver.GetAllFormulasUponWhichTheseFormulasDepend(TimeSets.SelectMany(x => x.Formulas));
			var formulaWriter = new SpecificationsFileWriter() { InstrumentAffectingSettingsOnly = true };
			formulaWriter.WriteSpecifications(allFormulasOnWhichTheseFormulasDepend, string.Empty, memoryStream);
			memoryStream.Position = 0;
			return new StreamReader(memoryStream).ReadToEnd();
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
				{
					string oldValue = _name;
					_name = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Name", oldValue, value, (cm, _) => _name = cm, TransactionHints.Semantic);
				}
			}
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				if (_comment != value)
				{
					string oldValue = _comment;
					_comment = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Comment", oldValue, value, (cm, _) => _comment = cm, TransactionHints.Semantic);
				}
			}
		}

		public IEnumerable<TimeSet> TimeSets
		{
			get
			{
				return _components.OfType<TimeSet>();
			}
		}

		public TimeSet AddNewTimeSet()
		{
			// A new row copies the last row's time set name and period definition and gets the
			// default pin name. With no rows it uses tset_name and an empty period.
			TimeSet timeSetToCopy = TimeSets.LastOrDefault();
			string tsetName = timeSetToCopy != null ? timeSetToCopy.Name : DefaultTimeSetName;
			return AddTimeSet(
				new FormulaBasedTimeSet(tsetName, timeSetToCopy != null ? timeSetToCopy.Period.Definition : string.Empty, string.Empty),
				new FormulaBasedPinEdge(DefaultPinName, tsetName, string.Empty));
		}

		public TimeSet AddTimeSet(IFormulaBasedTimeSet timeSet, IFormulaBasedPinEdge pinEdge)
		{
			var ret = new TimeSet(timeSet, pinEdge);
			AddTimeSet(ret);
			return ret;
		}

		public void AddTimeSet(TimeSet timeSet)
		{
			AddComponent(timeSet);
		}

		public void RemoveTimeSet(TimeSet timeSetToRemove)
		{
			RemoveComponent(timeSetToRemove);
		}

		public void InsertTimeSet(int index, TimeSet timeSet)
		{
			InsertComponent(index, timeSet);
		}

		public void MoveItem(Content itemToMove, Content targetItemToMoveAbove)
		{
			int targetIndex;
			// A null target moves the item to an index equal to the current child count, which is
			// the end of the list.
			if (targetItemToMoveAbove == null)
				targetIndex = Components.Count();
			else
				targetIndex = Components.IndexOf(targetItemToMoveAbove);
			MoveComponent(targetIndex, itemToMove);
		}

		public void Save(Stream stream)
		{
			Save(stream, instrumentAffectingSettingsOnly: false);
		}

		private void Save(Stream stream, bool instrumentAffectingSettingsOnly)
		{
			var timingSheet = new FormulaBasedTimingSheet(Name, Comment);
			var timeSetsCreated = new HashSet<string>();
			foreach (var timeSet in TimeSets)
			{
				// HashSet.Add returns false for a repeated name, compared case-sensitively, so
				// each name's time set data comes from its first row only, while every row adds
				// its pin edge. For example, rows A/pin1, A/pin2 and B/pin1 give two time sets and
				// three pin edges.
				if (timeSetsCreated.Add(timeSet.Name))
				{
					timingSheet.AddTimeSet(timeSet.FormulaBasedTimeSet);
				}
				timingSheet.AddPinEdge(timeSet.FormulaBasedPinEdge);
			}
			var timingSheetWriter = new TimingFileWriter() { InstrumentAffectingSettingsOnly = instrumentAffectingSettingsOnly };
			timingSheetWriter.WriteTiming(timingSheet, stream);
		}
	}
}
