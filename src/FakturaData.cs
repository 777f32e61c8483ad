/*
 * Plain settable data holder with text fields and an integer id.
 */
namespace Klinik.Menu
{
    public class FakturaData
    {
        public string Ydelse { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Count and Price are strings, so callers must parse them for arithmetic.
        /// </summary>
        public string Count { get; set; }
        public string Price { get; set; }
        public int id { get; set; }
    }
}
