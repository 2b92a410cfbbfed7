using UnityEngine;

/// <summary>
/// Maintains contants of basic units.
/// </summary>
public class BaseUnit : MonoBehaviour
{
	private string _nameTag;
	private EquivalentUnits _eu;
	private float _valueOfBaseUnitNumerator;
	private float _valueOfBaseUnitDenominator;
	private int _dimension;
	private bool _isFraction;
	private bool _indivisible;
	private bool _setup = false;
	/// <summary>
	/// Basic units have no derived values and are base off the ground state.
	/// </summary>
	/// <param name="nameTag">What is the name, most likely can be removed.</param>
	public void Setup(string nameTag, EquivalentUnits eu,
				int dimension, string valueOfBaseUnitNumerator, string valueOfBaseUnitDenominator="1")
	{
		if (!_setup)
		{
			NameTag = nameTag ?? throw new System.ArgumentNullException(nameof(nameTag));
			ThisEquivalentUnits = eu ?? throw new System.ArgumentNullException(nameof(eu));
			Dimension = Mathf.Clamp(dimension, 0, int.MaxValue); // no need to be negative
			ValueOfBaseUnitNumerator = float.Parse(valueOfBaseUnitNumerator, System.Globalization.CultureInfo.InvariantCulture);
			ValueOfBaseUnitDenominator = float.Parse(valueOfBaseUnitDenominator, System.Globalization.CultureInfo.InvariantCulture);
			Indivisible = !valueOfBaseUnitNumerator.Contains(".");
			_setup = true;
		}
	}
	public string NameTag
	{
		get
		{
			return _nameTag;
		}
		protected set
		{
			_nameTag = value;
		}
	}
	public EquivalentUnits ThisEquivalentUnits
	{
		get
		{
			return _eu;
		}
		protected set
		{
			_eu = value;
		}
	}
	/// <summary>
	/// This is the final value that the object will represent (if it is a float).
	/// </summary>
	public float Value
	{
		get
		{
			if (!IsFraction)
			{
				return ValueOfBaseUnitNumerator;
			}
			return ValueOfBaseUnitNumerator / ValueOfBaseUnitDenominator;
		}
	}

	public float ValueOfBaseUnitNumerator
	{
		get
		{
			return _valueOfBaseUnitNumerator;
		}
		protected set
		{
			_valueOfBaseUnitNumerator = value;
		}
	}

	public float ValueOfBaseUnitDenominator
	{
		get
		{
			return _valueOfBaseUnitDenominator;
		}
		set
		{
			_valueOfBaseUnitDenominator = value;
			IsFraction = _valueOfBaseUnitDenominator != 1;
		}
	}
	public bool IsFraction
	{
		get
		{
			return _isFraction;
		}
		protected set
		{
			_isFraction = value;
		}
	}
	/// <summary>
	/// True if this value is whole and false if it has a decimal.
	/// </summary>
	public bool Indivisible
	{
		get
		{
			return _indivisible;
		}
		protected set
		{
			_indivisible = value;
		}
	}
	public int Dimension
	{
		get
		{
			return _dimension;
		}
		protected set
		{
			_dimension = value;
		}
	}
	public override string ToString()
	{
		if (IsFraction)
		{
			return string.Format("{0}: {1}/{2}", SingletonPersistant<Translate>.Instance.IfTag(NameTag), ValueOfBaseUnitNumerator, ValueOfBaseUnitDenominator);
		}
		return string.Format("{0}: {1}", SingletonPersistant<Translate>.Instance.IfTag(NameTag), ValueOfBaseUnitNumerator);
	}

}
