using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Maintains and converts base units into derived units.
/// </summary>
public class EquivalentUnits : MonoBehaviour 
{
	/// <summary>
	/// Contained the key-value name-> object reference for references between deived units and their bases, and the conversions
	/// between base (last in hierarchy) and the derived units.
	/// </summary>
	private Dictionary<string, BaseUnit> containedUnits = new Dictionary<string, BaseUnit>();
	private Dictionary<BaseUnit, Dictionary<BaseUnit, float>> ConvertUnits = new Dictionary<BaseUnit, Dictionary<BaseUnit, float>>();
	private string _EquivalentClassName;
	private int _Dimension = 1;
	
	private BaseUnit baseUnit;

	public EquivalentUnits()
	{
		
	}
	public void Start()
	{
		
	}

	/// <summary>
	/// To define any unit, its parent unit is required as well as the equivalence:
	///  1 Meter = 100 centimeters + meter -> centimeter unit definiton
	///  1 Meter = 1000 millimeters + meter -> millimeter unit definiton
	///  Make sure that the unit is always on the left (clearly). these
	///  will actually be creatd given the current unitClass information.
	///  i.e: all Metric:centimeter are meters and all Metric:millimeter are meters.
	/// </summary>
	/// <param name="unitClassDefiniton"></param>
	public void DefineUnit(string unitClassDefiniton) 
	{
		_Dimension = 1;
		UnitComparision comparision = new UnitComparision(unitClassDefiniton);
		// The first unit defined is the base unit, and every other unit's value is a fraction of it.
		if (baseUnit == null)
		{
			baseUnit = AddUnit(comparision.Unit1Name, "1", "1");
		}
		BaseUnit parent = containedUnits[comparision.Unit1Name];
		float parentCount = float.Parse(comparision.Unit1Val, CultureInfo.InvariantCulture);
		float unitCount = float.Parse(comparision.Unit2Val, CultureInfo.InvariantCulture);
		BaseUnit unit = AddUnit(comparision.Unit2Name,
			(parentCount * parent.ValueOfBaseUnitNumerator).ToString(CultureInfo.InvariantCulture),
			(unitCount * parent.ValueOfBaseUnitDenominator).ToString(CultureInfo.InvariantCulture));
		float unitsPerParent = unitCount / parentCount;
		ConvertUnits[parent][unit] = unitsPerParent;
		ConvertUnits[unit][parent] = 1 / unitsPerParent;
	}

	private BaseUnit AddUnit(string unitName, string valueOfBaseUnitNumerator, string valueOfBaseUnitDenominator)
	{
		BaseUnit unit = gameObject.AddComponent<BaseUnit>();
		unit.Setup(unitName, this, _Dimension, valueOfBaseUnitNumerator, valueOfBaseUnitDenominator);
		containedUnits[unitName] = unit;
		ConvertUnits[unit] = new Dictionary<BaseUnit, float>();
		UnitTypeRefrence.AddUnitEquivalent(unitName, this);
		return unit;
	}
	private struct UnitComparision
	{
		private string unit1Val, unit1Name, unit2Val, unit2Name;

		public static bool TestFloatsParse(string v1, string v2)
		{
			float f1 = float.NaN;
			float f2 = float.NaN;
			return float.TryParse(v1.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f1)
				& float.TryParse(v2.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f2);
		}
		
		public UnitComparision(string singleDefiniton)
		{
			string[] sides = singleDefiniton.Split('=');
			// Single definintons can only have two sides, one = is required.
			if(sides.Length != 2){
				throw new System.ArgumentException("Unit comparison must have one = in invalid UnitComparision <" + singleDefiniton + ">.");
			}
			// Each side has a unit value along with the name of that value.
			string[] side1 = sides[0].Split(':');
			string[] side2 = sides[1].Split(':');
			if (side1.Length != 2 || side2.Length != 2)
			{
				throw new System.ArgumentException("Units must be separated with a : in invalid UnitComparision <" + sides[0] + "> and/or <" + sides[1] + ">.");
			}
			if (!TestFloatsParse(side1[0], side2[0])) {
				throw new System.ArgumentException("A unit's value did not parse to a float in UnitComparision with invalid values <" + side1[1].Trim() + "> and/or <" + side2[1].Trim() + ">.");
			}
			// The values may contain whitespace: meter : foot verses meter:foot, so the trim functions prevent this.
			unit1Val = side1[0].Trim();
			unit1Name = side1[1].Trim().ToLower(); //values such as mile or Mile are common mistakes whitespace also.
			unit2Val = side2[0].Trim();
			unit2Name = side2[1].Trim().ToLower();
		}
		public UnitComparision(string def1, string def2)
		{
			// Each definption is a separat etring.
			string[] side1 = def1.Split(':');
			string[] side2 = def2.Split(':');
			// Each side has a unit value along with the name of that value.
			if (side1.Length != 2 || side2.Length != 2)
			{
				throw new System.ArgumentException("Units must be separated with a : in invalid UnitComparision <" + def1 + "> and/or <" + def2 + ">.");
			}
			if (!TestFloatsParse(side1[0], side2[0]))
			{
				throw new System.ArgumentException("A unit's value did not parse to a float in UnitComparision with invalid values <" + side1[1].Trim() + "> and/or <" + side2[1].Trim() + ">.");
			}
			unit1Val = side1[0].Trim();
			unit1Name = side1[1].Trim().ToLower();
			unit2Val = side2[0].Trim();
			unit2Name = side2[1].Trim().ToLower();
		}
		public string Unit1Val
		{
			get
			{
				return unit1Val;
			}
			private set
			{
				unit1Val = value;
			}
		}
		public string Unit1Name
		{
			get
			{
				return unit1Name;
			}
			private set
			{
				unit1Name = value;
			}
		}
		public string Unit2Val
		{
			get
			{
				return unit2Val;
			}
			private set
			{
				unit2Val = value;
			}
		}
		public string Unit2Name
		{
			get
			{
				return unit2Name;
			}
			private set
			{
				unit2Name = value;
			}
		}
		/// <summary>
		/// True if this value as a decimal hence not indivisible and false if it is whole.
		/// </summary>
		public bool Unit1Indivisible
		{
			get
			{
				return Unit1Val.Contains(".");
			}
		}
		public bool Unit2Indivisible
		{
			get
			{
				return Unit2Val.Contains(".");
			}
		}


		/// <summary>
		/// True if unit1 is larger (will do the >), and false if unit 2 is larger (will do the <).
		/// </summary>
		public bool Unit1Larger
		{
			get
			{
				return float.Parse(Unit1Val, CultureInfo.InvariantCulture) < float.Parse(Unit2Val, CultureInfo.InvariantCulture); //Units
			}
		}
	}
}
