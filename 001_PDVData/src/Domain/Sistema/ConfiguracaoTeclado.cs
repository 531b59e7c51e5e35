/*
 * Maps the configuracao_teclado INI section, named through SecaoINI, to twelve string properties,
 * one for each function key from F1 to F12. Each property is bound through ChaveINI to the
 * lowercase key of the same name, so F5 reads and writes key f5.
 */
using PDV.Data.Attributes;

namespace PDV.Data.Domain.Sistema
{
    [SecaoINI("configuracao_teclado")]
    public class ConfiguracaoTeclado
    {
        [ChaveINI("f1")]
        public string F1 { get; set; }

        [ChaveINI("f2")]
        public string F2 { get; set; }

        [ChaveINI("f3")]
        public string F3 { get; set; }

        [ChaveINI("f4")]
        public string F4 { get; set; }

        [ChaveINI("f5")]
        public string F5 { get; set; }

        [ChaveINI("f6")]
        public string F6 { get; set; }

        [ChaveINI("f7")]
        public string F7 { get; set; }

        [ChaveINI("f8")]
        public string F8 { get; set; }

        [ChaveINI("f9")]
        public string F9 { get; set; }

        [ChaveINI("f10")]
        public string F10 { get; set; }

        [ChaveINI("f11")]
        public string F11 { get; set; }

        [ChaveINI("f12")]
        public string F12 { get; set; }
    }
}
