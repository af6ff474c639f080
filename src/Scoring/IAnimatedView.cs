using System.Threading;
using System.Threading.Tasks;

namespace BeastBreaker.Scoring
{
    // A part of the scoring screen that animates in. Show throws OperationCanceledException when
    // the token is cancelled; Skip jumps to the shown end state.
    public interface IAnimatedView
    {
        Task Show(CancellationToken cancellationToken);
        void Skip();
    }
}
