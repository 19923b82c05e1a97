/*
 * Presents a TDR configuration as an editable model element whose children are
 * TdrPinInfoWithTransactions wrappers, one per pin entry. Initialize replaces every child from a
 * TdrConfiguration. Edits then go through the add, remove and property setters.
 * GetTdrConfiguration builds a fresh TdrConfiguration back from the current children and Comments.
 * Edits to Comments, Enabled and TdrValue are enlisted with the transaction recruiter along with
 * their old values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public class TdrConfigurationWithTransactions : Content, ISupportDisablingTransactionEnlisting
	{
		private readonly OwnerComponentCollection _components;
		private string _comments;
		public TdrConfigurationWithTransactions()
		{
			_components = new OwnerComponentCollection(this);
		}

		public static TdrConfigurationWithTransactions Create(IElementCreateInfo elementCreateInfo)
		{
			TdrConfigurationWithTransactions ret = (elementCreateInfo.Host == null) ? new TdrConfigurationWithTransactions() : elementCreateInfo.Host.CreateInstance<TdrConfigurationWithTransactions>();
			ret.Init(elementCreateInfo);
			return ret;
		}

		public void Initialize(TdrConfiguration tdrConfiguration)
		{
			// Copies the children to a list first so that removals don't change the sequence while
			// it is being walked. Afterwards the element holds only the wrappers for the given
			// configuration's entries.
			foreach (var tdrPinInfo in TdrPinInfos.ToList())
			{
				RemoveComponent(tdrPinInfo);
			}
			foreach (var tdrPinInfoInterface in tdrConfiguration.TdrPinInfos)
			{
				var tdrPinInfo = new TdrPinInfoWithTransactions(tdrPinInfoInterface);
				AddComponent(tdrPinInfo);
			}
		}

		public override IEnumerable<Element> Components
		{
			get
			{
				return _components;
			}
		}

		public bool DisableTransactionEnlisting { get; set; }

		public IEnumerable<TdrPinInfoWithTransactions> TdrPinInfos
		{
			get
			{
				return _components.OfType<TdrPinInfoWithTransactions>();
			}
		}

		public TdrConfiguration GetTdrConfiguration()
		{
			var tdrConfiguration = new TdrConfiguration();
			// Entries are added in component order, so the result lists pins in the same order as
			// the children.
			foreach (var tdrPinInfo in TdrPinInfos)
			{
				tdrConfiguration.AddTdrPinInfo(tdrPinInfo.Instrument, tdrPinInfo.Channel, tdrPinInfo.TdrValue, tdrPinInfo.Enabled);
			}
			tdrConfiguration.Comment = Comments;
			return tdrConfiguration;
		}

		public string Comments
		{
			get { return _comments; }
			set
			{
				// An unchanged value returns early and enlists nothing. The callback writes the
				// field directly rather than through this setter, so running it enlists nothing
				// further.
				if (_comments != value)
				{
					string oldValue = _comments;
					_comments = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Comments", oldValue, value, (cm, _) => _comments = cm, TransactionHints.Semantic);
				}
			}
		}

		public void AddTdrPinInfo(string instrument, int channel, UnitAwareNumericValue tdrValue, bool enabled)
		{
			var component = new TdrPinInfoWithTransactions(new TdrPinInfo(instrument, channel, tdrValue, enabled));
			AddComponent(component);
		}

		public void RemoveTdrPinInfo(string instrument, int channel)
		{
			// The channel is formatted with the invariant culture so it matches the text
			// GetTdrPinInfo produces for each child. A pin that isn't found throws
			// InvalidOperationException rather than being ignored.
			var itemToRemove = GetTdrPinInfo(instrument, channel.ToString(CultureInfo.InvariantCulture));
			if (itemToRemove == null)
			{
				throw new InvalidOperationException("Attempted to remove a TdrPinInfoWithTransactions component that does not exist.");
			}
			RemoveComponent(itemToRemove);
		}

		/// <summary>
		/// Gets the TdrPinInfoWithTransactions whose instrument and channel match the passed-in parameters.
		/// </summary>
		/// <param name="instrument">The name of the instrument.</param>
		/// <param name="channel">The channel.</param>
		/// <returns>The matching TdrPinInfoWithTransactions if it exists, null otherwise.</returns>
		public TdrPinInfoWithTransactions GetTdrPinInfo(string instrument, string channel)
		{
			foreach (var tdrPinInfo in TdrPinInfos)
			{
				// Instrument matches ignoring case, but channel text must match exactly:
				// instrument DIG1 finds a child named Dig1, while channel text 03 never finds
				// channel 3. AddTdrPinInfo doesn't check for an existing match, so when duplicates
				// exist the first one in component order is returned.
				if (string.Equals(tdrPinInfo.Instrument, instrument, StringComparison.OrdinalIgnoreCase))
				{
					if (string.Equals(tdrPinInfo.Channel.ToString(CultureInfo.InvariantCulture), channel))
					{
						return tdrPinInfo;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Wraps one TdrPinInfo and keeps instrument and channel read-only. Only Enabled and TdrValue
	/// can change, each by writing the wrapped object and enlisting the old value.
	/// </summary>
	public class TdrPinInfoWithTransactions : Content
	{
		private readonly TdrPinInfo _tdrPinInfo;

		public TdrPinInfoWithTransactions(TdrPinInfo tdrPinInfo)
		{
			_tdrPinInfo = tdrPinInfo;
		}

		public string Instrument
		{
			get { return _tdrPinInfo.Instrument; }
		}

		public int Channel
		{
			get { return _tdrPinInfo.Channel; }
		}

		public bool Enabled
		{
			get { return _tdrPinInfo.Enabled; }
			set
			{
				if (_tdrPinInfo.Enabled != value)
				{
					bool oldValue = _tdrPinInfo.Enabled;
					_tdrPinInfo.Enabled = value;
					TransactionRecruiter.EnlistPropertyItem(this, "Enabled", oldValue, value, (cm, _) => _tdrPinInfo.Enabled = cm, TransactionHints.Semantic);
				}
			}
		}

		public UnitAwareNumericValue TdrValue
		{
			get { return _tdrPinInfo.TdrValue; }
			set
			{
				if (_tdrPinInfo.TdrValue != value)
				{
					UnitAwareNumericValue oldValue = _tdrPinInfo.TdrValue;
					_tdrPinInfo.TdrValue = value;
					TransactionRecruiter.EnlistPropertyItem(this, "TdrValue", oldValue, value, (cm, _) => _tdrPinInfo.TdrValue = cm, TransactionHints.Semantic);
				}
			}
		}
	}
}
