namespace CalriVia.SeqSender
{
    public enum order
    {   // Rodzaje tokenów odczytywanych przez InputBufferClass
        EOF = -2,           // Koniec danych wejściowych
        ERROR = -1,         // Błąd, kod błędu na początku napisu
        NONE = 0,           // Brak symbolu, forma pusta
        PLUS = 1,           // +
        MULTIPLE = 2,       // *
        EQUAL = 3,          // ==
        LET = 4,            // =
        COMMA = 5,          // ,
        SEMICOLA = 6,       // ;
        DIVIDE = 7,         // /
        BIBLIO = 8,         // \< >
        MINUS = 9,          // -
        LITERAL = 10,       // ' '
        NAME = 11,          // Nazwa zmiennej, funkcji itp.
        VALUE_INTEGER = 12, // Wartość liczbowa
        VALUE_DOUBLE = 13,
        VALUE_HEX = 14,
        BLOCK = 15,         // Blok {}
        VALUE_SYMBOL = 16,  // Odwołanie do symbolu \\NAME
        END = 17,           // Zakończenie
        NAWIAS_OT = 18,     // (
        NAWIAS_ZAM = 19     // )
    };
}
