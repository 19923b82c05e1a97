/*
 * Presents one time set paired with one pin edge as an editable model element. The period and
 * eight edge formulas are wrapped as FormulaReference children, and the element listens to each
 * formula for changes. A change to a formula's Value is forwarded to the owning TimingSheet.
 * Scalar setters write through to the wrapped objects and enlist the old and new values.
 * FormulasOfActiveEdgesInCanonicalOrder yields only the edges that the drive format and edge
 * multiplier use.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public class TimeSet : Content, IFormulaProvider
	{
		private readonly OwnerComponentCollection _components;
		private readonly IEnumerable<Formula> _formulas;

		/// <summary>
		/// The wrapped time set and pin edge are the only storage for name, pin, format,
		/// multiplier, compare mode and comment. Every getter reads straight from them.
		/// </summary>
		private readonly IFormulaBasedTimeSet _formulaBasedTimeSet;
		private readonly IFormulaBasedPinEdge _formulaBasedPinEdge;

		private readonly FormulaReference _period;
		private readonly FormulaReference _driveOn;
		private readonly FormulaReference _driveData;
		private readonly FormulaReference _driveReturn;
		private readonly FormulaReference _driveData2;
		private readonly FormulaReference _driveReturn2;
		private readonly FormulaReference _driveOff;
		private readonly FormulaReference _compareStrobe;
		private readonly FormulaReference _compareStrobe2;

		public TimeSet(IFormulaBasedTimeSet formulaBasedTimeSet, IFormulaBasedPinEdge formulaBasedPinEdge)
		{
			_formulaBasedTimeSet = formulaBasedTimeSet;
			_formulaBasedPinEdge = formulaBasedPinEdge;

			_components = new OwnerComponentCollection(this);

			// Nine formula wrappers are built: the period from the time set and eight edges from
			// the pin edge, each paired with a label string.
			_period = new FormulaReference(formulaBasedTimeSet.Period, "Period");
			_driveOn = new FormulaReference(formulaBasedPinEdge.DriveOn, "Drive On");
			_driveData = new FormulaReference(formulaBasedPinEdge.DriveData, "Drive Data");
			_driveReturn = new FormulaReference(formulaBasedPinEdge.DriveReturn, "Drive Return");
			_driveData2 = new FormulaReference(formulaBasedPinEdge.DriveData2, "Drive Data2");
			_driveReturn2 = new FormulaReference(formulaBasedPinEdge.DriveReturn2, "Drive Return2");
			_driveOff = new FormulaReference(formulaBasedPinEdge.DriveOff, "Drive Off");
			_compareStrobe = new FormulaReference(formulaBasedPinEdge.CompareStrobe, "Compare Strobe");
			_compareStrobe2 = new FormulaReference(formulaBasedPinEdge.CompareStrobe2, "Compare Strobe2");

			// Adding them as components makes them children of this element, in the same order as
			// the Formulas list built below.
			AddComponent(_period);
			AddComponent(_driveOn);
			AddComponent(_driveData);
			AddComponent(_driveReturn);
			AddComponent(_driveData2);
			AddComponent(_driveReturn2);
			AddComponent(_driveOff);
			AddComponent(_compareStrobe);
			AddComponent(_compareStrobe2);

			_formulas = new List<Formula>
				{
					_period.Formula,
					_driveOn.Formula,
					_driveData.Formula,
					_driveReturn.Formula,
					_driveData2.Formula,
					_driveReturn2.Formula,
					_driveOff.Formula,
					_compareStrobe.Formula,
					_compareStrobe2.Formula
				};

			// This subscription is what lets a formula value change reach the timing sheet through
			// Formula_PropertyChanged.
			foreach (Formula formula in _formulas)
			{
				formula.PropertyChanged += Formula_PropertyChanged;
			}
		}

		private void Formula_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Value changes are forwarded. When Owner is not a TimingSheet, including before
			// the time set has been added to one, the change is dropped.
			switch (e.PropertyName)
			{
				case "Value":
					(Owner as TimingSheet)?.NotifyTimeSetFormulaValueChanged();
					break;
				default:
					break;
			}
		}

		public override IEnumerable<Element> Components
		{
			get
			{
				return _components;
			}
		}

		public IFormulaBasedTimeSet FormulaBasedTimeSet
		{
			get { return _formulaBasedTimeSet; }
		}

		public IFormulaBasedPinEdge FormulaBasedPinEdge
		{
			get { return _formulaBasedPinEdge; }
		}

		public string Name
		{
			get { return _formulaBasedTimeSet.Name; }
			set
			{
				if (_formulaBasedTimeSet.Name != value)
				{
					// Validation runs before any assignment, so a rejected name leaves both
					// objects unchanged. The pin edge's TimeSetReference is kept equal to the
					// name, and the enlisted callback restores both together.
					PatternDefinition.ValidateIdentifier(value);
					string oldValue = _formulaBasedTimeSet.Name;
					_formulaBasedTimeSet.Name = value;
					_formulaBasedPinEdge.TimeSetReference = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Name", oldValue, value, (cm, _) => { _formulaBasedTimeSet.Name = cm; _formulaBasedPinEdge.TimeSetReference = cm; }, TransactionHints.Semantic);
				}
			}
		}

		public FormulaReference Period
		{
			get { return _period; }
		}

		public string PinItem
		{
			get { return _formulaBasedPinEdge.Pin; }
			set
			{
				if (_formulaBasedPinEdge.Pin != value)
				{
					// The same ordering as Name applies: the pin name is validated before it is
					// written.
					PatternDefinition.ValidateIdentifier(value);
					string oldValue = _formulaBasedPinEdge.Pin;
					_formulaBasedPinEdge.Pin = value;
					TransactionRecruiter.EnlistPropertyItem(this, "PinItem", oldValue, value, (cm, _) => _formulaBasedPinEdge.Pin = cm, TransactionHints.Semantic);
				}
			}
		}

		public EdgeMultiplier EdgeMultiplier
		{
			get { return _formulaBasedPinEdge.EdgeMultiplier; }
			set
			{
				if (_formulaBasedPinEdge.EdgeMultiplier != value)
				{
					EdgeMultiplier oldValue = _formulaBasedPinEdge.EdgeMultiplier;
					_formulaBasedPinEdge.EdgeMultiplier = value;
					TransactionRecruiter.EnlistPropertyItem(this, "EdgeMultiplier", oldValue, value, (cm, _) => _formulaBasedPinEdge.EdgeMultiplier = cm, TransactionHints.Semantic);
				}
			}
		}

		public DriveFormat DriveFormat
		{
			get { return _formulaBasedPinEdge.DriveFormat; }
			set
			{
				if (_formulaBasedPinEdge.DriveFormat != value)
				{
					DriveFormat oldValue = _formulaBasedPinEdge.DriveFormat;
					_formulaBasedPinEdge.DriveFormat = value;
					TransactionRecruiter.EnlistPropertyItem(this, "DriveFormat", oldValue, value, (cm, _) => _formulaBasedPinEdge.DriveFormat = cm, TransactionHints.Semantic);
				}
			}
		}

		public FormulaReference DriveOn
		{
			get
			{
				return _driveOn;
			}
		}

		public FormulaReference DriveData
		{
			get
			{
				return _driveData;
			}
		}

		public FormulaReference DriveReturn
		{
			get
			{
				return _driveReturn;
			}
		}

		public FormulaReference DriveData2
		{
			get
			{
				return _driveData2;
			}
		}

		public FormulaReference DriveReturn2
		{
			get
			{
				return _driveReturn2;
			}
		}

		public FormulaReference DriveOff
		{
			get
			{
				return _driveOff;
			}
		}

		public FormulaReference CompareStrobe
		{
			get
			{
				return _compareStrobe;
			}
		}

		public FormulaReference CompareStrobe2
		{
			get
			{
				return _compareStrobe2;
			}
		}

		public CompareMode CompareMode
		{
			get
			{
				return _formulaBasedPinEdge.CompareMode;
			}
			set
			{
				if (_formulaBasedPinEdge.CompareMode != value)
				{
					var oldValue = _formulaBasedPinEdge.CompareMode;
					_formulaBasedPinEdge.CompareMode = value;
					TransactionRecruiter.EnlistPropertyItem(this, "CompareMode", oldValue, value, (cm, _) => _formulaBasedPinEdge.CompareMode = cm, TransactionHints.Semantic);
				}
			}
		}

		public string Comment
		{
			get { return _formulaBasedPinEdge.Comment; }
			set
			{
				if (_formulaBasedPinEdge.Comment != value)
				{
					string oldValue = _formulaBasedPinEdge.Comment;
					_formulaBasedPinEdge.Comment = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Comment", oldValue, value, (cm, _) => _formulaBasedPinEdge.Comment = cm, TransactionHints.Semantic);
				}
			}
		}

		public FormulaResolver OwningFormulaResolver { get; set; }

		public bool VariablesAreReferenceable
		{
			get
			{
				return false;
			}
		}

		public IEnumerable<Formula> Formulas => _formulas;

		/// <summary>
		/// Period is never yielded. With DriveFormat NR and EdgeMultiplier One the sequence is
		/// DriveOn, DriveData, DriveOff, CompareStrobe. Any other format with a multiplier above
		/// One yields all eight edges.
		/// </summary>
		public IEnumerable<FormulaReference> FormulasOfActiveEdgesInCanonicalOrder
		{
			get
			{
				yield return DriveOn;
				yield return DriveData;

				// Return edges are skipped under NR, for both the first and the second data edge.
				if (DriveFormat != DriveFormat.NR)
				{
					yield return DriveReturn;
				}

				// The comparison uses the enum's ordering. Every multiplier value above One adds
				// the second data edge here and, after the compare strobe, the second strobe.
				if (EdgeMultiplier > EdgeMultiplier.One)
				{
					yield return DriveData2;
					if (DriveFormat != DriveFormat.NR)
					{
						yield return DriveReturn2;
					}
				}

				yield return DriveOff;

				yield return CompareStrobe;

				if (EdgeMultiplier > EdgeMultiplier.One)
				{
					yield return CompareStrobe2;
				}
			}
		}
	}
}
