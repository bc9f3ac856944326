/*
 * Customer record: an ID fixed at construction plus freely settable contact, start-page, address,
 * restriction and logo fields.
 */
namespace Skolplatsen.DOM.Domain
{
    public class Kund
    {
        /// <summary>
        /// Only the ID is set here; every other property starts at null, false or 0 until assigned.
        /// </summary>
        public Kund(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }
        public string Namn { get; set; }
        public string Adress { get; set; }
        public string Postadress { get; set; }
        public string Postnr { get; set; }
        public string Telefonnr { get; set; }
        public string Kontaktperson { get; set; }
        public string Startsiderubrik { get; set; }
        public string Startsidepresentation { get; set; }
        public string InternetAdressTest { get; set; }
        public string InternetAdressUtb { get; set; }
        public string InternetAdressProd { get; set; }
        public string KontaktTelefon { get; set; }
        public string KontaktEpost { get; set; }
        public string Epost { get; set; }
        public bool Domanrestriktion { get; set; }
        public int Anvidgenererare { get; set; }
        public string LogoAdmin { get; set; }
        public string LogoLMS { get; set; }
    }
}
