namespace BeastBreaker.Player.Ability
{
    // A calculated ability value (such as the steps of an ability) that a subclass may still
    // adjust before it is used.
    public struct Variable
    {
        public int value;

        public Variable(int value)
        {
            this.value = value;
        }

        public static explicit operator Variable(int value)
        {
            return new Variable(value);
        }

        public static explicit operator int(Variable variable)
        {
            return variable.value;
        }
    }
}
