namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// A view that fills itself from UI data.
    /// </summary>
    public interface IDataShower
    {
        /// <summary>
        /// Shows data; what args must hold depends on the view.
        /// </summary>
        void PopulateView(UIData data, object[] args = null);
    }
}
