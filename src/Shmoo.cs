using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// Represents a shmoo plot: contains <see cref="ShmooAxisSetup"/> along X and Y axis, Setting time required to stabilize values in channel and the parameter value beyond which pin will considered as fail.
	/// </summary>
	public sealed class Shmoo : Content
	{
		private readonly OwnerComponentCollection _components;
		private const string ElementName = "Shmoo";
		public const string NamespaceName = "http://www.ni.com/PatternBasedDigital";
		/// <summary>
		/// Constructor for Shmoo Sequence.
		/// </summary>
		public Shmoo()
		{
			// The collection is created with this Shmoo as owner, so the axes added later are
			// components of this element.
			_components = new OwnerComponentCollection(this);
		}

		#region Content overrides

		/// <summary>
		/// Gets the components for this Element.
		/// </summary>
		/// <value>The constructed collection of components. May be empty.</value>
		public override IEnumerable<Element> Components
		{
			get
			{
				return _components;
			}
		}

		/// <summary>
		/// The xml name for this element.
		/// </summary>
		/// <value>
		/// An XName
		/// </value>
		/// <remarks>
		/// Expected to run very quickly since this may be called very often (once per every element when emitting XML).
		/// Cache the XName if necessary.
		/// </remarks>
		public override XName XmlElementName
		{
			get
			{
				// XName.Get returns the same atomized XName for the same local name and namespace,
				// so repeated calls do not build new names.
				return XName.Get(ElementName, NamespaceName);
			}
		}

		#endregion

		#region Static Xml Parser Methods
		/// <summary>
		/// Create method for <see cref="Shmoo"/>.
		/// </summary>
		/// <param name="elementCreateInfo">A <see cref="IElementCreateInfo"/>. Must not be null.</param>
		/// <returns>An <see cref="Shmoo"/>.</returns>
		[XmlParserFactoryMethod(ElementName, NamespaceName)]
		public static Shmoo Create(IElementCreateInfo elementCreateInfo)
		{
			// Without a host a plain Shmoo is constructed; with one, the host supplies the
			// instance.
			var shmoo = elementCreateInfo.Host == null ? new Shmoo() : elementCreateInfo.Host.CreateInstance<Shmoo>();
			shmoo.Init(elementCreateInfo);
			return shmoo;
		}

		/// <summary>
		/// Performs special initialization.
		/// </summary>
		protected override void Init(IElementCreateInfo info)
		{
			base.Init(info);
			// When parsing, the axes are read back from the XML, so creating them here as well
			// would add a second pair.
			if (!info.ForParse)
			{
				// X-Axis is added before Y-Axis because XAxis and YAxis read the components by
				// position 0 and 1.
				CreateAxis(info, "X-Axis");
				CreateAxis(info, "Y-Axis");
			}
		}

		private void CreateAxis(IElementCreateInfo elementCreateInfo, string name)
		{
			var axis = ShmooAxisSetup.Create(elementCreateInfo);
			axis.Name = name;
			AddComponent(axis);
		}
		#endregion

		/// <summary>
		/// Gets or sets the Pattern name on which setting include is requeired for shmoo test.
		/// </summary>
		public string PatternName
		{
			get { return _patternName; }
			set
			{
				// Setting the same value returns early, so no transaction item is recorded for a
				// no-op assignment.
				if (_patternName != value)
				{
					var oldValue = _patternName;
					_patternName = value;
					// The undo and redo callback writes the field directly rather than calling the
					// setter, so replaying the change does not enlist another item.
					TransactionRecruiter.EnlistPropertyItem(this, nameof(PatternName), oldValue, value, (string newValue, TransactionItemCallbackReason _) =>
					{
						_patternName = newValue;
					});
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="ShmooAxisSetup"/> object along X axis.
		/// </summary>
		public ShmooAxisSetup XAxis =>  (ShmooAxisSetup)_components[0];

		/// <summary>
		/// Gets the <see cref="ShmooAxisSetup"/> object along Y axis.
		/// </summary>
		public ShmooAxisSetup YAxis =>  (ShmooAxisSetup)_components[1];
		/// <summary>
		/// Gets or sets the ShmooPlotMode to plot shmoo.
		/// </summary>
		public ShmooPlotMode ShmooPlotMode
		{
			get { return _shmooPlotMode; }
			set
			{
				// Same pattern as PatternName: record only real changes, and restore through the
				// field.
				if (_shmooPlotMode != value)
				{
					var oldValue = _shmooPlotMode;
					_shmooPlotMode = value;
					TransactionRecruiter.EnlistPropertyItem(this, nameof(ShmooPlotMode), oldValue, value, (ShmooPlotMode newValue, TransactionItemCallbackReason _) =>
					{
						_shmooPlotMode = newValue;
					});
				}
			}
		}

		/// <summary>
		/// Gets or sets the output path.
		/// </summary>
		public string OutputPath
		{
			get;
			set;
		}

		/// <summary>
		/// Symbol associated with PatternName property.
		/// </summary>
		public static readonly PropertySymbol PatternNamePropertySymbol = ExposeStaticProperty(
			nameof(PatternName), (Shmoo obj) => obj.PatternName, (Shmoo obj, object value) => obj.PatternName = (string)value,
			PropertySerializers.StringSerializer, string.Empty);

		/// <summary>
		/// Symbol associated with Output Path property.
		/// </summary>
		public static readonly PropertySymbol OutputPathPropertySymbol = ExposeStaticProperty(
			nameof(OutputPath), (Shmoo obj) => obj.OutputPath, (Shmoo obj, object value) => obj.OutputPath = (string)value,
			PropertySerializers.StringSerializer, string.Empty);
	
		/// <summary>
		/// Symbol associated with ShmooPlotMode property.
		/// </summary>
		public static readonly PropertySymbol ShmooPlotModePropertySymbol = ExposeStaticProperty(
			nameof(ShmooPlotMode), (Shmoo obj) => obj._shmooPlotMode, (Shmoo obj, object value) => obj._shmooPlotMode = (ShmooPlotMode)value,
			PropertySerializers.CreateEnumSerializer<ShmooPlotMode>(), ShmooPlotMode.ProgressiveResolution);

		/// <summary>
		/// Gets or sets the high fail threashold to verify right pass fail.
		/// </summary>
		public long HighFailThreshold
		{
			get { return _highFailThreshold; }
			set
			{
				// Any long is accepted here; the shown code applies no range check.
				if (value != _highFailThreshold)
				{
					var oldValue = _highFailThreshold;
					_highFailThreshold = value;
					TransactionRecruiter.EnlistPropertyItem(this, nameof(HighFailThreshold),
						oldValue, value, (long newValue, TransactionItemCallbackReason _) =>
						{
							_highFailThreshold = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Symbol associated with HighFailThreshold property.
		/// </summary>
		public static readonly PropertySymbol HighFailThresholdPropertySymbol = ExposeStaticProperty(
			nameof(HighFailThreshold), (Shmoo obj) => obj._highFailThreshold, (Shmoo obj, object value) => obj._highFailThreshold = (long)value,
			PropertySerializers.LongSerializer, 1L);

		/// <summary>
		/// Gets or sets whether to be do auto scale of the high fail threshold of the Shmoo Plot.
		/// </summary>
		public bool AutoScaleHighFailThreshold
		{
			get { return _autoScaleHighFailThreshold; }
			set
			{
				if (value != _autoScaleHighFailThreshold)
				{
					var oldValue = _autoScaleHighFailThreshold;
					_autoScaleHighFailThreshold = value;
					TransactionRecruiter.EnlistPropertyItem(this, nameof(AutoScaleHighFailThreshold),
						oldValue, value, (bool newValue, TransactionItemCallbackReason _) =>
						{
							_autoScaleHighFailThreshold = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Symbol associated with AutoScaleHighFailThreshold property.
		/// </summary>
		public static readonly PropertySymbol AutoScaleHighFailThresholdPropertySymbol = ExposeStaticProperty(
			nameof(AutoScaleHighFailThreshold), (Shmoo obj) => obj._autoScaleHighFailThreshold,
			(Shmoo obj, object value) => obj._autoScaleHighFailThreshold = (bool)value,
			PropertySerializers.BooleanSerializer, true);

		/// <summary>
		/// Gets or sets the time taken by the pattern engine to stabilize and ensures valid results to check for pin fail in Shmoo Plots.
		/// </summary>
		public UnitAwareNumericValue SettlingTime
		{
			get { return _settlingTime;}
			set
			{
				// Equal values return before validation, so a value already stored is not checked
				// again.
				if(value != _settlingTime)
				{
					// Validation runs before the field is replaced or the change is enlisted, so a
					// value is checked for base unit "s" before it is stored.
					ValidationUtilities.ValidateHasRequiredBaseUnit(value, "s");
					var oldValue = _settlingTime;
					_settlingTime = value;
					// A rejected value never reaches this point.
					TransactionRecruiter.EnlistPropertyItem(this, nameof(SettlingTime), oldValue, value, (UnitAwareNumericValue newValue, TransactionItemCallbackReason _) =>
					{
						_settlingTime = newValue;
					});
				}
			}
		}

		/// <summary>
		/// Symbol associated with SettlingTime property.
		/// </summary>
		public static readonly PropertySymbol SettlingTimePropertySymbol = ExposeStaticProperty(nameof(SettlingTime),
			(Shmoo obj) => obj._settlingTime, (Shmoo obj, object value) => obj._settlingTime = (UnitAwareNumericValue)value,
			ShmooAxisSetup.UnitAwareNumericPropertySerializer, new UnitAwareNumericValue(0d, "s", "m", true));

		/// <summary>
		/// These field defaults match the defaults given to the property symbols: empty string,
		/// ProgressiveResolution, 1, true and 0 s.
		/// </summary>
		private string _patternName = string.Empty;
		private ShmooPlotMode _shmooPlotMode = ShmooPlotMode.ProgressiveResolution;
		private long _highFailThreshold = 1;
		private bool _autoScaleHighFailThreshold = true;
		private UnitAwareNumericValue _settlingTime = new UnitAwareNumericValue(0d, "s", "m", true);
	}
}
