using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Taxi
{
    /// <summary>
    /// DAO для операции "Выдача разрешения на деятельность по перевозке пассажиров"
    /// </summary>
    public class TaxiWebDAO : TaxiDAO
    {
        /// <summary>
        /// Adds nothing to TaxiDAO, so all behaviour is inherited from it.
        /// </summary>
        public TaxiWebDAO(UnitOfWorkBase context)
            : base(context)
        { }
    }
}
