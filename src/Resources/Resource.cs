using System.Threading.Tasks;

namespace BeastBreaker.Resources
{
    // How SetMax treats the current amount.
    public enum ResourceMaxBehaviour
    {
        // The amount stays, cut down to the new max if it is above it. A resource that had no max
        // yet (max < 0) starts full at its first max.
        None,
        // The amount rises by as much as the max rose.
        Gain,
        // The amount is set to the new max.
        alsoSetValueToMax,
    }

    // A whole-number amount with an optional max (max < 0 means no max). The amount never goes
    // below 0. Every change is applied at once, then reported through the callbacks, which are
    // awaited in order: onChangeAmount, then onGain/onFirstGain or onLose/onBecomeZero, then
    // onPushedZero. A handler may edit the record's changeAmount/resultAmount to cancel the
    // follow-up callbacks (the amount itself is not rolled back).
    public class Resource
    {
        public int amount { get; private set; }
        public int max { get; private set; }
        public int startAmount { get; private set; }

        private readonly bool firesPushedZero;
        private bool hasMax => max >= 0;
        public bool isEmpty => amount <= 0;
        public bool isAtMax => hasMax && amount >= max;
        public float percent => max > 0 ? (float)amount / max : 0f;

        // Every call to a changing method.
        public AsyncCallback<ResourceChangeRecord> onChangeAmount = new AsyncCallback<ResourceChangeRecord>();
        // Every Gain (also a gain of 0), and any other change that raises the amount.
        public AsyncCallback<ResourceChangeRecord> onGain = new AsyncCallback<ResourceChangeRecord>();
        // From 0 to above 0.
        public AsyncCallback<ResourceChangeRecord> onFirstGain = new AsyncCallback<ResourceChangeRecord>();
        // Every change that lowers the amount (a Lose that lowers nothing is not a loss).
        public AsyncCallback<ResourceChangeRecord> onLose = new AsyncCallback<ResourceChangeRecord>();
        // From above 0 to 0.
        public AsyncCallback<ResourceChangeRecord> onBecomeZero = new AsyncCallback<ResourceChangeRecord>();
        // A Lose asked for more than was left, e.g. Lose(1) while already at 0.
        public AsyncCallback<ResourceChangeRecord> onPushedZero = new AsyncCallback<ResourceChangeRecord>();

        // set: the starting amount; a negative value starts full (at max, or 0 without a max).
        // firesPushedZero: whether onPushedZero is raised (nothing else depends on it).
        public Resource(int set = 0, int max = -1, bool firesPushedZero = true)
        {
            this.max = max < 0 ? -1 : max;
            this.amount = set < 0 ? (this.max < 0 ? 0 : this.max) : set;
            this.startAmount = this.amount;
            this.firesPushedZero = firesPushedZero;
        }

        public static implicit operator int(Resource resource)
        {
            return resource.amount;
        }

        // The amount rises by amount, up to max. A gain never lowers an amount that is already
        // above max.
        public Task Gain(int amount, bool animate = true)
        {
            if (amount < 0)
            {
                return Lose(-amount);
            }
            int result = this.amount + amount;
            if (hasMax && result > max)
            {
                result = System.Math.Max(max, this.amount);
            }
            return Apply(result, animate, ChangeKind.Gain, false);
        }

        // The amount falls by amount, down to 0.
        public Task Lose(int amount)
        {
            if (amount < 0)
            {
                return Gain(-amount);
            }
            bool pushedZero = amount > this.amount;
            int result = System.Math.Max(0, this.amount - amount);
            return Apply(result, true, ChangeKind.Lose, pushedZero);
        }

        public Task LoseAll()
        {
            return Lose(amount);
        }

        public Task FillToMax()
        {
            return SetAmount(hasMax ? max : amount);
        }

        // Sets the amount exactly (not limited by max), but not below 0.
        public Task SetAmount(int amount)
        {
            return Apply(System.Math.Max(0, amount), true, ChangeKind.Set, false);
        }

        // A negative max removes the max.
        public Task SetMax(int max, ResourceMaxBehaviour behaviour = ResourceMaxBehaviour.None)
        {
            int oldMax = this.max;
            this.max = max < 0 ? -1 : max;
            if (!hasMax)
            {
                return Apply(amount, true, ChangeKind.Set, false);
            }
            int result = amount;
            switch (behaviour)
            {
                case ResourceMaxBehaviour.alsoSetValueToMax:
                    result = this.max;
                    break;
                case ResourceMaxBehaviour.Gain:
                    if (oldMax >= 0 && this.max > oldMax)
                    {
                        result = amount + (this.max - oldMax);
                    }
                    else if (oldMax < 0)
                    {
                        result = this.max;
                    }
                    break;
                default:
                    if (oldMax < 0)
                    {
                        result = this.max;
                    }
                    break;
            }
            result = System.Math.Min(result, this.max);
            return Apply(result, true, ChangeKind.Set, false);
        }

        private enum ChangeKind
        {
            Gain,
            Lose,
            Set,
        }

        private async Task Apply(int result, bool animate, ChangeKind kind, bool pushedZero)
        {
            var record = new ResourceChangeRecord(this, amount, result, animate);
            amount = result;

            await onChangeAmount.Invoke(record);

            if (kind == ChangeKind.Gain || (kind == ChangeKind.Set && record.changeAmount > 0))
            {
                await onGain.Invoke(record);
                if (record.startAmount <= 0 && record.resultAmount > 0)
                {
                    await onFirstGain.Invoke(record);
                }
            }
            else if (record.changeAmount < 0)
            {
                await onLose.Invoke(record);
                if (record.didBecomeZero)
                {
                    await onBecomeZero.Invoke(record);
                }
            }

            if (pushedZero && firesPushedZero)
            {
                await onPushedZero.Invoke(record);
            }
        }

        public override string ToString()
        {
            return hasMax ? $"{amount}/{max}" : amount.ToString();
        }
    }
}
