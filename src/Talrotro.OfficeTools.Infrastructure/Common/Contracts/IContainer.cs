namespace Talrotro.OfficeTools.Infrastructure.Common.Contracts
{
    // The host's service container.
    public interface IContainer
    {
        T Resolve<T>();

        bool TryResolve<T>(out T instance);
    }
}
