// Stand-in for the Galnefen framework's VoDeck (framework not available here): a shuffle bag. Every added card goes in
// `copies` times; Draw takes cards from a shuffled pile and refills and reshuffles it when it runs out, so each value
// comes up exactly `copies` times per cycle (more copies, more randomness).
using System.Collections.Generic;

namespace Galnefen
{
    public class VoDeck<T>
    {
        private readonly int copies;
        private readonly List<T> cards = new List<T>();
        private readonly List<T> pile = new List<T>();

        public VoDeck(int copies)
        {
            this.copies = copies < 1 ? 1 : copies;
        }

        public void Add(T card)
        {
            for (int i = 0; i < copies; i++)
            {
                cards.Add(card);
            }
        }

        // Refills the pile with every card and shuffles it.
        public void Shuffle()
        {
            pile.Clear();
            pile.AddRange(cards);
            pile.Shuffle();
        }

        public T Draw()
        {
            if (pile.Count == 0)
            {
                Shuffle();
            }
            if (pile.Count == 0)
            {
                return default;
            }
            T card = pile[pile.Count - 1];
            pile.RemoveAt(pile.Count - 1);
            return card;
        }
    }
}
