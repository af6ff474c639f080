/*
 * Applies one integer operation picked by ModifyOp. Set ignores the old value, and a value outside
 * the enum returns the input unchanged.
 */
namespace BeastBreaker.Data
{
    public enum ModifyOp
    {
        Set,
        Add,
        Subtract,
        Multiply,
        Divide,
    }

    public static class ModifyInt
    {
        // Divide truncates; dividing by 0 leaves the value unchanged.
        public static int Modify(int value, ModifyOp op, int amount)
        {
            switch (op)
            {
                case ModifyOp.Set:
                    return amount;
                case ModifyOp.Add:
                    // Add, Subtract and Multiply run unchecked unless the build turns on overflow
                    // checks, so results past the int range wrap around.
                    return value + amount;
                case ModifyOp.Subtract:
                    return value - amount;
                case ModifyOp.Multiply:
                    return value * amount;
                case ModifyOp.Divide:
                    // Truncates toward zero: 7 divided by 2 gives 3, and -7 divided by 2 gives -3.
                    return amount == 0 ? value : value / amount;
            }
            return value;
        }
    }
}
