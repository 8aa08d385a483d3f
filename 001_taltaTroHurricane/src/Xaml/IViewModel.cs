namespace taltaTro.Hurricane.Xaml
{
    /// <summary>
    /// Marks a view model; <see cref="ViewModel{TViewModelDerivation}"/> implements it.
    /// </summary>
    public interface IViewModel
    {
    }
}
