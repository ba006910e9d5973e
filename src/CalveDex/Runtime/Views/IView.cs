/*
 * Views are set up by Initialize, optionally with typed data, and torn down by Release.
 */
namespace CalveDex.Views
{
    public interface IView
    {
        void Initialize();
        void Release();
    }

    public interface IView<T> : IView
    {
        void Initialize(T data);
    }
}
