// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code: only the filter the plug-in builds (object type IS_EQUAL PART/GRID).
using Tekla.Structures.Model;

namespace Tekla.Structures.Filtering
{
    public abstract class FilterExpression
    {
        /// <summary>Whether a stored model object passes the filter.</summary>
        internal abstract bool Matches(ModelObject modelObject);
    }

    public abstract class NumericFilterExpression : FilterExpression
    {
        /// <summary>The value of this operand for the object, or null if it has none.</summary>
        internal abstract double? ValueOf(ModelObject modelObject);

        internal override bool Matches(ModelObject modelObject)
        {
            return ValueOf(modelObject).HasValue;
        }
    }

    public enum NumericOperatorType
    {
        IS_EQUAL,
    }

    public sealed class NumericConstantFilterExpression : NumericFilterExpression
    {
        private readonly double value;

        public NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum Value)
        {
            value = (int)Value;
        }

        internal override double? ValueOf(ModelObject modelObject)
        {
            return value;
        }
    }

    public class BinaryFilterExpression : FilterExpression
    {
        private readonly NumericFilterExpression left;
        private readonly NumericOperatorType op;
        private readonly NumericFilterExpression right;

        public BinaryFilterExpression(NumericFilterExpression Left, NumericOperatorType Operator, NumericFilterExpression Right)
        {
            left = Left;
            op = Operator;
            right = Right;
        }

        internal override bool Matches(ModelObject modelObject)
        {
            double? a = left.ValueOf(modelObject);
            double? b = right.ValueOf(modelObject);
            if (!a.HasValue || !b.HasValue)
                return false;
            switch (op)
            {
                case NumericOperatorType.IS_EQUAL:
                    return a.Value == b.Value;
                default:
                    return false;
            }
        }
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public static class ObjectFilterExpressions
    {
        /// <summary>The database type of an object (PART for parts, GRID for grids).</summary>
        public sealed class Type : NumericFilterExpression
        {
            public Type() { }

            internal override double? ValueOf(ModelObject modelObject)
            {
                return (int)modelObject.DatabaseType;
            }
        }
    }
}
