/*
 * Describes a table header as rows of cells and computes its layout. Each row has a height and a
 * list of cells with widths and span counts. A row's width is the sum of its cell widths, the
 * header's width is that of its widest row, and its height is the sum of all row heights.
 * DajPozycjeTop gives a row's top offset, and DajWysokoscKolumny gives the height of a cell that
 * covers several rows.
 */
using System;
using System.Collections.Generic;

class TabelaNaglowek
{
    public List<Wiersz> wiersze;

    public class Wiersz
    {
        public int Szerokosc_wiersza
        {
            get
            {
                int sz = 0;
                foreach (Wiersz.Kolumna kolumna in kolumny)
                {
                    sz += kolumna.width;
                }
                return sz;
            }
        }

        public int Wysokosc_wiersza = 10;
        public List<Wiersz.Kolumna> kolumny;

        public class Kolumna
        {
            public int width;
            public int hspan;
            public int vspan;
            public bool pionowo;
            public string symbol = "";
            public string opis = "";
            public string name = "";
            public string db_value = "";
            public float fontSize = 12;
        }
    }

    public List<int> szerokosci_kolumn;
    public int DajPozycjeTop(int numerwiersza)
    {
        int y_top = 0;

        // Sums the heights of the rows above the index. An index at or past the row count returns
        // 0; with heights 10, 20, 30, index 2 gives 30.
        if (numerwiersza < wiersze.Count)
        {
            for (int d = 0; d < numerwiersza; d++)
            {
                y_top += wiersze[d].Wysokosc_wiersza;

            }
        }


        return y_top;
    }
    public int DajWysokoscKolumny(int hspan, int numer_wiersza)
    {
        int wy = 0;

        if (hspan <= 0)
        {
            return 0;
        }

        // A span of 1, or a start on the last row, returns that row's height, and longer spans
        // stop at the last row. With heights 10, 20, 30, row 0 with span 2 gives 30 and row 1 with
        // span 5 gives 50.
        if (hspan == 1 || numer_wiersza > wiersze.Count - 2)
        {

            return wiersze[numer_wiersza].Wysokosc_wiersza;
        }

        int maks_wiersz = 0;
        if (numer_wiersza + hspan <= wiersze.Count)
        {
            maks_wiersz = numer_wiersza + hspan;
        }
        else
        {
            maks_wiersz = wiersze.Count;
        }





        for (int c = numer_wiersza; c < maks_wiersz; c++)
        {
            wy += wiersze[c].Wysokosc_wiersza;
        }



        return wy;
    }

    public int Wysokosc
    {
        get
        {
            int wys = 0;
            foreach (Wiersz wiersz in wiersze)
            {
                wys += wiersz.Wysokosc_wiersza;
            }
            return wys;
        }
    }

    public int Szerokosc
    {
        get
        {
            int width = 0;
            int a;
            foreach (Wiersz wiersz in wiersze)
            {
                a = wiersz.Szerokosc_wiersza;
                if (a > width)
                {
                    width = a;
                }
            }
            return width;
        }
    }

}
