internal enum EnumUnit
{
    A,
    V,
    m,
    s,
    Ω,
    W,
    VA,
    Hz, /*Czestotliwosc [Hz]*/
    var, /* [var]*/
    lx, /*[lx]*/
    Ом, /*[Ом]*/
    Ωm,/*[Ωm]*/
    c,
    cd_m2, /*[cd/m2]*/
    NaN
}

/// <summary>
/// Values are powers of ten, so k = 3 means ×1000. NaN = 0 means no prefix.
/// </summary>
internal enum EnumPrefix
{
    T = 12,
    G = 9,
    M = 6,
    k = 3,
    d = -1,
    NaN = 0,
    m = -3,
    n = -9,
    μ = -6,
    p = -12
}
