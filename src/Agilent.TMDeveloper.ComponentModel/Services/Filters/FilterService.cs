namespace Agilent.TMDeveloper.ComponentModel.Services.Filters
{
    /// <summary>
    /// Indicates the source of constraints that are in a <see cref="FilterProjection"/>
    /// </summary>
    public enum FilterSource
    {
        /// <summary>
        /// The constraints are defined by the user via the <see cref="TmDesignerSupportService"/>.  In effect, test set designers are limited by
        /// the constraints that they set in this way.
        /// </summary>
        UserSet = 0,

        /// <summary>
        /// The constraints are defined by designers.  Test set users are limited by the constraints
        /// that designers set.
        /// </summary>
        DesignerSet = 1,

        /// <summary>
        /// The constraints are the result that come from merging both the designer-specified and 
        /// user-specified constraints.
        /// </summary>
        Merged = 2,
    }

    ///<summary>Enumeration for constraint matching</summary>
    public enum Matching
    {
        //IMPORTANT: Do not change the enumeration values of Any.
        ///<summary>If any constraint matches</summary>
        Any = 0,

        // IMPORTANT: Do not change the enumeration values of All.
        ///<summary>If all constraints match</summary>
        All = 1,
    }
}
