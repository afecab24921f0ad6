-- Database schema of the catalogue mass-load library (T-SQL, SQL Server).
-- The CATALOGOS, NCM and INTERNOS entities may share one database; the queries name tables as
-- {db}.dbo.table. Batches are separated by GO lines.

-- ===== catalogo =====
-- Catalogue headers. Column order idcatalogo, descripcion, sufijoAA (the Access insert is
-- positional).

CREATE TABLE catalogo (
    idcatalogo nvarchar(50) NOT NULL PRIMARY KEY,
    descripcion nvarchar(255) NULL,
    sufijoAA nvarchar(50) NULL
)
GO

-- RETURN 0 on success; RETURN 1 (the caller gives -1) when the id is missing or already taken.
CREATE PROCEDURE sp_catalogoInsert
    @idcatalogo nvarchar(50) = NULL,
    @descripcion nvarchar(255) = NULL,
    @sufijoAA nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @idcatalogo IS NULL OR EXISTS (SELECT * FROM catalogo WHERE idcatalogo = @idcatalogo)
        RETURN 1
    INSERT INTO catalogo (idcatalogo, descripcion, sufijoAA) VALUES (@idcatalogo, @descripcion, @sufijoAA)
    RETURN 0
END
GO

-- Update and Delete leave NOCOUNT off: the caller returns the affected row count.
CREATE PROCEDURE sp_catalogoUpdate
    @idcatalogo nvarchar(50) = NULL,
    @descripcion nvarchar(255) = NULL,
    @sufijoAA nvarchar(50) = NULL
AS
BEGIN
    UPDATE catalogo SET descripcion = @descripcion, sufijoAA = @sufijoAA WHERE idcatalogo = @idcatalogo
END
GO

CREATE PROCEDURE sp_catalogoDelete
    @idcatalogo nvarchar(50) = NULL
AS
BEGIN
    DELETE FROM catalogo WHERE idcatalogo = @idcatalogo
END
GO

CREATE PROCEDURE sp_catalogoLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT idcatalogo, descripcion, sufijoAA FROM catalogo ORDER BY idcatalogo
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_catalogoLoadDynamically
    @idcatalogo nvarchar(50) = NULL,
    @descripcion nvarchar(255) = NULL,
    @sufijoAA nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT idcatalogo, descripcion, sufijoAA FROM catalogo
    WHERE (@idcatalogo IS NULL OR idcatalogo = @idcatalogo)
      AND (@descripcion IS NULL OR descripcion = @descripcion)
      AND (@sufijoAA IS NULL OR sufijoAA = @sufijoAA)
    ORDER BY idcatalogo
END
GO

-- ===== end catalogo =====

-- ===== listas =====
-- Interventions (the insert names no column: Nombre must be the only insertable one) and
-- catalogue sets with their member catalogues.
CREATE TABLE Intervenciones (
    GeneradorId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Nombre nvarchar(100) NOT NULL
)
GO
CREATE TABLE conjuntoCat (
    Id nvarchar(50) NOT NULL PRIMARY KEY,
    Descripcion nvarchar(255) NULL
)
GO
CREATE TABLE catalogoConjunto (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ConjuntoId nvarchar(50) NOT NULL,
    Catalogo nvarchar(50) NOT NULL
)
GO

-- Countries and the external country names mapped to them.
CREATE TABLE PAIS (
    id nvarchar(10) NOT NULL PRIMARY KEY,
    descripcion nvarchar(100) NULL
)
GO

CREATE TABLE mapeo_pais (
    idPais nvarchar(10) NOT NULL,
    Pais_Externo nvarchar(100) NOT NULL,
    CONSTRAINT PK_mapeo_pais PRIMARY KEY (idPais, Pais_Externo)
)
GO

-- id holds a digit (the caller parses it as a number; articles keep one character of it).
CREATE TABLE EstadoMercaderia (
    id nvarchar(1) NOT NULL PRIMARY KEY,
    descripcion nvarchar(100) NULL
)
GO

CREATE TABLE LNAPIFECHADEDATOS (
    fechaCatalogos datetime NOT NULL
)
GO

CREATE TABLE ventajas (
    id nvarchar(20) NOT NULL PRIMARY KEY,
    descripcion nvarchar(255) NULL
)
GO

CREATE TABLE informacion (
    id nvarchar(20) NOT NULL PRIMARY KEY,
    descripcion nvarchar(255) NULL
)
GO

-- PAIS procedures. @Return is an OUTPUT parameter: 0 = inserted, 1 = rejected (id missing or
-- already there). Update and Delete leave NOCOUNT off: the caller returns the affected row count.
CREATE PROCEDURE sp_PAISInsert
    @id nvarchar(10) = NULL,
    @descripcion nvarchar(100) = NULL,
    @Return int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF @id IS NULL OR EXISTS (SELECT * FROM PAIS WHERE id = @id)
    BEGIN
        SET @Return = 1
        RETURN 1
    END
    INSERT INTO PAIS (id, descripcion) VALUES (@id, @descripcion)
    SET @Return = 0
    RETURN 0
END
GO

CREATE PROCEDURE sp_PAISUpdate
    @id nvarchar(10) = NULL,
    @descripcion nvarchar(100) = NULL
AS
BEGIN
    UPDATE PAIS SET descripcion = @descripcion WHERE id = @id
END
GO

CREATE PROCEDURE sp_PAISDelete
    @id nvarchar(10) = NULL
AS
BEGIN
    DELETE FROM PAIS WHERE id = @id
END
GO

CREATE PROCEDURE sp_PAISLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, descripcion FROM PAIS ORDER BY descripcion
END
GO

CREATE PROCEDURE sp_PAISLoadByPrimaryKey
    @id nvarchar(10) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, descripcion FROM PAIS WHERE id = @id
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_PAISLoadDynamically
    @id nvarchar(10) = NULL,
    @descripcion nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, descripcion FROM PAIS
    WHERE (@id IS NULL OR id = @id)
      AND (@descripcion IS NULL OR descripcion = @descripcion)
    ORDER BY descripcion
END
GO

-- mapeo_pais procedures. Insert RETURNs 0, or 1 (the caller gives -1) when a key part is missing
-- or the pair is already there. Update, Delete leave NOCOUNT off (row count).
CREATE PROCEDURE sp_mapeo_paisInsert
    @idPais nvarchar(10) = NULL,
    @Pais_Externo nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @idPais IS NULL OR @Pais_Externo IS NULL
        OR EXISTS (SELECT * FROM mapeo_pais WHERE idPais = @idPais AND Pais_Externo = @Pais_Externo)
        RETURN 1
    INSERT INTO mapeo_pais (idPais, Pais_Externo) VALUES (@idPais, @Pais_Externo)
    RETURN 0
END
GO

-- Both columns are the key: the update points the external name at the country @idPais
-- (0 rows when that pair already exists or the name is not mapped).
CREATE PROCEDURE sp_mapeo_paisUpdate
    @idPais nvarchar(10) = NULL,
    @Pais_Externo nvarchar(100) = NULL
AS
BEGIN
    UPDATE mapeo_pais SET idPais = @idPais
    WHERE Pais_Externo = @Pais_Externo
      AND NOT EXISTS (SELECT * FROM mapeo_pais WHERE idPais = @idPais AND Pais_Externo = @Pais_Externo)
END
GO

CREATE PROCEDURE sp_mapeo_paisDelete
    @idPais nvarchar(10) = NULL,
    @Pais_Externo nvarchar(100) = NULL
AS
BEGIN
    DELETE FROM mapeo_pais WHERE idPais = @idPais AND Pais_Externo = @Pais_Externo
END
GO

CREATE PROCEDURE sp_mapeo_paisLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT idPais, Pais_Externo FROM mapeo_pais ORDER BY idPais, Pais_Externo
END
GO

CREATE PROCEDURE sp_mapeo_paisLoadByPrimaryKey
    @idPais nvarchar(10) = NULL,
    @Pais_Externo nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT idPais, Pais_Externo FROM mapeo_pais WHERE idPais = @idPais AND Pais_Externo = @Pais_Externo
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_mapeo_paisLoadDynamically
    @idPais nvarchar(10) = NULL,
    @Pais_Externo nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT idPais, Pais_Externo FROM mapeo_pais
    WHERE (@idPais IS NULL OR idPais = @idPais)
      AND (@Pais_Externo IS NULL OR Pais_Externo = @Pais_Externo)
    ORDER BY idPais, Pais_Externo
END
GO

-- ===== end listas =====

-- ===== articulos =====
-- Catalogue articles and what hangs on them, the tariff (NCM) tables the article queries join,
-- and the declared items (subitems). catarticulos must have no column named anexo or posicion
-- (other queries use those names unqualified for LNAPosicionesRes5).

CREATE TABLE catarticulos (
    IdCatalogo nvarchar(50) NOT NULL,
    IDARTICULO nvarchar(100) NOT NULL,
    ncm nvarchar(15) NULL,
    IdUnidad nvarchar(10) NULL,
    Cantidad float NULL,
    Preciounitario float NULL,
    Estadistica nvarchar(50) NULL,
    valorrelacionestadistica float NULL,
    IdPais nvarchar(10) NULL,
    EstadoMerc nvarchar(1) NULL,
    Sufijos nvarchar(1000) NULL,
    descripcion nvarchar(max) NULL,
    Biendeuso nvarchar(10) NULL,
    codprorrateo nvarchar(50) NULL,
    insumostemp nvarchar(50) NULL,
    insumosacons nvarchar(50) NULL,
    cancelaciones nvarchar(50) NULL,
    cancCantidad nvarchar(50) NULL,
    cancnroitem nvarchar(50) NULL,
    cancnrosubitem nvarchar(50) NULL,
    deresp nvarchar(50) NULL,
    valorderesp nvarchar(50) NULL,
    lapi nvarchar(50) NULL,
    KGNETO float NULL,
    FOB float NULL,
    ITFILLER nvarchar(50) NULL,
    otros nvarchar(max) NULL,
    codigoean nvarchar(50) NULL,
    ArtKgUnitario float NULL,
    ONCCACategoria nvarchar(50) NULL,
    ONCCACortes nvarchar(50) NULL,
    usuario nvarchar(256) NULL,
    fecha datetime NULL,
    estado nvarchar(10) NULL,
    idpaisproc nvarchar(10) NULL,
    naladisa nvarchar(20) NULL,
    Descripcion_Maria nvarchar(max) NULL,
    observacion1 nvarchar(1000) NULL,
    observacion2 nvarchar(1000) NULL,
    observacion3 nvarchar(1000) NULL,
    observacion4 nvarchar(1000) NULL,
    observacion5 nvarchar(1000) NULL,
    observacion6 nvarchar(1000) NULL,
    observacion7 nvarchar(1000) NULL,
    observacion8 nvarchar(1000) NULL,
    observacion9 nvarchar(1000) NULL,
    IDNormasOrigenNCM nvarchar(50) NULL,
    IDNormasOrigenNALADISA nvarchar(50) NULL,
    anexoLNA nvarchar(50) NULL,
    anexoLNAanterior nvarchar(50) NULL,
    tieneLNA bit NULL,
    PRIMARY KEY (IdCatalogo, IDARTICULO)
)
GO

-- Inserted positionally: exactly these three columns, in this order.
CREATE TABLE IntervencionesCatarticulos (
    IdCatalogo nvarchar(50) NOT NULL,
    IdArticulo nvarchar(100) NOT NULL,
    IdIntervencion int NOT NULL,
    PRIMARY KEY (IdCatalogo, IdArticulo, IdIntervencion)
)
GO

-- Inserted positionally: (catalogue, article, advantage).
CREATE TABLE articulo_ventaja (
    idcatalogo nvarchar(50) NOT NULL,
    idarticulo nvarchar(100) NOT NULL,
    ventaja nvarchar(255) NULL
)
GO

-- Inserted positionally: (catalogue, article, id, descripcion, valor).
CREATE TABLE articulo_informacion (
    idcatalogo nvarchar(50) NOT NULL,
    idarticulo nvarchar(100) NOT NULL,
    id nvarchar(50) NULL,
    descripcion nvarchar(255) NULL,
    valor nvarchar(1000) NULL
)
GO

-- Declared items (the INTERNOS entity; one database here).
CREATE TABLE subitems (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdCatalogo nvarchar(50) NULL,
    IDARTICULO nvarchar(100) NULL,
    INTERNO nvarchar(50) NULL,
    ncm nvarchar(15) NULL,
    descripcion nvarchar(max) NULL,
    otros nvarchar(max) NULL,
    Cantidad float NULL,
    IdUnidad nvarchar(10) NULL,
    Preciounitario float NULL,
    FOB float NULL,
    InsumosACons float NULL,
    InsumosTemp float NULL,
    KGNETO float NULL,
    SUFIJOS nvarchar(1000) NULL
)
GO

-- Suffixes by position: sim is the 14-character layout NNNN.NN.NN.NNN padded with spaces at
-- the level the suffix applies to, or a full position.
CREATE TABLE sufidos (
    sim nvarchar(15) NOT NULL,
    SUFIJO nvarchar(20) NOT NULL,
    DETALLE nvarchar(255) NULL
)
GO

-- Tariff positions: POSICION_ARANCELARIA = [001] + '.' + [002] + [003], e.g. 8471.30.12.900A.
CREATE TABLE ncm (
    POSICION_ARANCELARIA nvarchar(15) NOT NULL PRIMARY KEY,
    [001] nvarchar(10) NOT NULL,
    [002] nvarchar(3) NOT NULL,
    [003] nvarchar(1) NOT NULL DEFAULT '',
    [004] nvarchar(255) NOT NULL DEFAULT '',
    [005] nvarchar(255) NOT NULL DEFAULT '',
    [006] nvarchar(255) NOT NULL DEFAULT '',
    [007] nvarchar(255) NOT NULL DEFAULT '',
    [008] nvarchar(255) NOT NULL DEFAULT '',
    [009] nvarchar(255) NOT NULL DEFAULT '',
    [010] nvarchar(255) NOT NULL DEFAULT '',
    [015] nvarchar(20) NULL,
    [016] nvarchar(20) NULL,
    [018] nvarchar(20) NULL,
    [019] nvarchar(20) NULL,
    [021] nvarchar(20) NULL,
    [023] nvarchar(20) NULL,
    [024] nvarchar(20) NULL,
    [025] nvarchar(20) NULL,
    [048] nvarchar(1) NULL,
    [052] nvarchar(1) NULL,
    [076] nvarchar(50) NULL,
    [082] nvarchar(1) NULL
)
GO

-- Licence positions (anexo) and wildcard codes (Comodin = 1). Inserted positionally.
CREATE TABLE LNAPosicionesRes5 (
    posicion nvarchar(15) NOT NULL,
    anexo nvarchar(50) NULL,
    Comodin bit NOT NULL DEFAULT 0
)
GO

-- Positions under DJCP, by prefix.
CREATE TABLE DJCP (
    ncm nvarchar(15) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE NCM_DUMPING (
    ncm nvarchar(15) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE NCM_BienDeCapital (
    NCM nvarchar(15) NOT NULL PRIMARY KEY
)
GO



-- insert: RETURN 0 when the article was added, 1 when it already exists.
CREATE PROCEDURE sp_catarticulosInsert
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(100) = NULL,
    @ncm nvarchar(15) = NULL,
    @IdUnidad nvarchar(10) = NULL,
    @Cantidad float = NULL,
    @Preciounitario float = NULL,
    @Estadistica nvarchar(50) = NULL,
    @valorrelacionestadistica float = NULL,
    @IdPais nvarchar(10) = NULL,
    @EstadoMerc nvarchar(1) = NULL,
    @Sufijos nvarchar(1000) = NULL,
    @descripcion nvarchar(max) = NULL,
    @Biendeuso nvarchar(10) = NULL,
    @codprorrateo nvarchar(50) = NULL,
    @insumostemp nvarchar(50) = NULL,
    @insumosacons nvarchar(50) = NULL,
    @cancelaciones nvarchar(50) = NULL,
    @cancCantidad nvarchar(50) = NULL,
    @cancnroitem nvarchar(50) = NULL,
    @cancnrosubitem nvarchar(50) = NULL,
    @deresp nvarchar(50) = NULL,
    @valorderesp nvarchar(50) = NULL,
    @lapi nvarchar(50) = NULL,
    @KGNETO float = NULL,
    @FOB float = NULL,
    @ITFILLER nvarchar(50) = NULL,
    @otros nvarchar(max) = NULL,
    @codigoean nvarchar(50) = NULL,
    @ArtKgUnitario float = NULL,
    @ONCCACategoria nvarchar(50) = NULL,
    @ONCCACortes nvarchar(50) = NULL,
    @usuario nvarchar(256) = NULL,
    @fecha datetime = NULL,
    @estado nvarchar(10) = NULL,
    @idpaisproc nvarchar(10) = NULL,
    @naladisa nvarchar(20) = NULL,
    @Descripcion_Maria nvarchar(max) = NULL,
    @observacion1 nvarchar(1000) = NULL,
    @observacion2 nvarchar(1000) = NULL,
    @observacion3 nvarchar(1000) = NULL,
    @observacion4 nvarchar(1000) = NULL,
    @observacion5 nvarchar(1000) = NULL,
    @observacion6 nvarchar(1000) = NULL,
    @observacion7 nvarchar(1000) = NULL,
    @observacion8 nvarchar(1000) = NULL,
    @observacion9 nvarchar(1000) = NULL,
    @IdNormasOrigenNCM nvarchar(50) = NULL,
    @IdNormasOrigenNALADISA nvarchar(50) = NULL
AS
BEGIN
    IF EXISTS (SELECT * FROM catarticulos WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IDARTICULO)
        RETURN 1
    INSERT INTO catarticulos (IdCatalogo, IDARTICULO, ncm, IdUnidad, Cantidad, Preciounitario, Estadistica,
    valorrelacionestadistica, IdPais, EstadoMerc, Sufijos, descripcion, Biendeuso, codprorrateo,
    insumostemp, insumosacons, cancelaciones, cancCantidad, cancnroitem, cancnrosubitem, deresp,
    valorderesp, lapi, KGNETO, FOB, ITFILLER, otros, codigoean, ArtKgUnitario, ONCCACategoria,
    ONCCACortes, usuario, fecha, estado, idpaisproc, naladisa, Descripcion_Maria, observacion1,
    observacion2, observacion3, observacion4, observacion5, observacion6, observacion7,
    observacion8, observacion9, IDNormasOrigenNCM, IDNormasOrigenNALADISA)
    VALUES (@IdCatalogo, @IDARTICULO, @ncm, @IdUnidad, @Cantidad, @Preciounitario, @Estadistica,
        @valorrelacionestadistica, @IdPais, @EstadoMerc, @Sufijos, @descripcion, @Biendeuso,
        @codprorrateo, @insumostemp, @insumosacons, @cancelaciones, @cancCantidad, @cancnroitem,
        @cancnrosubitem, @deresp, @valorderesp, @lapi, @KGNETO, @FOB, @ITFILLER, @otros, @codigoean,
        @ArtKgUnitario, @ONCCACategoria, @ONCCACortes, @usuario, @fecha, @estado, @idpaisproc,
        @naladisa, @Descripcion_Maria, @observacion1, @observacion2, @observacion3, @observacion4,
        @observacion5, @observacion6, @observacion7, @observacion8, @observacion9,
        @IdNormasOrigenNCM, @IdNormasOrigenNALADISA)
    RETURN 0
END
GO

-- update: every column of the article; gives the affected-row count (no NOCOUNT).
CREATE PROCEDURE sp_catarticulosUpdate
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(100) = NULL,
    @ncm nvarchar(15) = NULL,
    @IdUnidad nvarchar(10) = NULL,
    @Cantidad float = NULL,
    @Preciounitario float = NULL,
    @Estadistica nvarchar(50) = NULL,
    @valorrelacionestadistica float = NULL,
    @IdPais nvarchar(10) = NULL,
    @EstadoMerc nvarchar(1) = NULL,
    @Sufijos nvarchar(1000) = NULL,
    @descripcion nvarchar(max) = NULL,
    @Biendeuso nvarchar(10) = NULL,
    @codprorrateo nvarchar(50) = NULL,
    @insumostemp nvarchar(50) = NULL,
    @insumosacons nvarchar(50) = NULL,
    @cancelaciones nvarchar(50) = NULL,
    @cancCantidad nvarchar(50) = NULL,
    @cancnroitem nvarchar(50) = NULL,
    @cancnrosubitem nvarchar(50) = NULL,
    @deresp nvarchar(50) = NULL,
    @valorderesp nvarchar(50) = NULL,
    @lapi nvarchar(50) = NULL,
    @KGNETO float = NULL,
    @FOB float = NULL,
    @ITFILLER nvarchar(50) = NULL,
    @otros nvarchar(max) = NULL,
    @codigoean nvarchar(50) = NULL,
    @ArtKgUnitario float = NULL,
    @ONCCACategoria nvarchar(50) = NULL,
    @ONCCACortes nvarchar(50) = NULL,
    @usuario nvarchar(256) = NULL,
    @fecha datetime = NULL,
    @estado nvarchar(10) = NULL,
    @idpaisproc nvarchar(10) = NULL,
    @naladisa nvarchar(20) = NULL,
    @Descripcion_Maria nvarchar(max) = NULL,
    @observacion1 nvarchar(1000) = NULL,
    @observacion2 nvarchar(1000) = NULL,
    @observacion3 nvarchar(1000) = NULL,
    @observacion4 nvarchar(1000) = NULL,
    @observacion5 nvarchar(1000) = NULL,
    @observacion6 nvarchar(1000) = NULL,
    @observacion7 nvarchar(1000) = NULL,
    @observacion8 nvarchar(1000) = NULL,
    @observacion9 nvarchar(1000) = NULL,
    @IdNormasOrigenNCM nvarchar(50) = NULL,
    @IdNormasOrigenNALADISA nvarchar(50) = NULL
AS
BEGIN
    UPDATE catarticulos SET
        ncm = @ncm,
        IdUnidad = @IdUnidad,
        Cantidad = @Cantidad,
        Preciounitario = @Preciounitario,
        Estadistica = @Estadistica,
        valorrelacionestadistica = @valorrelacionestadistica,
        IdPais = @IdPais,
        EstadoMerc = @EstadoMerc,
        Sufijos = @Sufijos,
        descripcion = @descripcion,
        Biendeuso = @Biendeuso,
        codprorrateo = @codprorrateo,
        insumostemp = @insumostemp,
        insumosacons = @insumosacons,
        cancelaciones = @cancelaciones,
        cancCantidad = @cancCantidad,
        cancnroitem = @cancnroitem,
        cancnrosubitem = @cancnrosubitem,
        deresp = @deresp,
        valorderesp = @valorderesp,
        lapi = @lapi,
        KGNETO = @KGNETO,
        FOB = @FOB,
        ITFILLER = @ITFILLER,
        otros = @otros,
        codigoean = @codigoean,
        ArtKgUnitario = @ArtKgUnitario,
        ONCCACategoria = @ONCCACategoria,
        ONCCACortes = @ONCCACortes,
        usuario = @usuario,
        fecha = @fecha,
        estado = @estado,
        idpaisproc = @idpaisproc,
        naladisa = @naladisa,
        Descripcion_Maria = @Descripcion_Maria,
        observacion1 = @observacion1,
        observacion2 = @observacion2,
        observacion3 = @observacion3,
        observacion4 = @observacion4,
        observacion5 = @observacion5,
        observacion6 = @observacion6,
        observacion7 = @observacion7,
        observacion8 = @observacion8,
        observacion9 = @observacion9,
        IDNormasOrigenNCM = @IdNormasOrigenNCM,
        IDNormasOrigenNALADISA = @IdNormasOrigenNALADISA
    WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IDARTICULO
END
GO

-- updateEspecial: the columns the special update sends; gives the affected-row count.
CREATE PROCEDURE sp_catarticulosUpdateEspecial
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(100) = NULL,
    @ncm nvarchar(15) = NULL,
    @IdUnidad nvarchar(10) = NULL,
    @EstadoMerc nvarchar(1) = NULL,
    @Preciounitario float = NULL,
    @IdPais nvarchar(10) = NULL,
    @Sufijos nvarchar(1000) = NULL,
    @descripcion nvarchar(max) = NULL,
    @otros nvarchar(max) = NULL,
    @ArtKgUnitario float = NULL,
    @usuario nvarchar(256) = NULL,
    @fecha datetime = NULL,
    @naladisa nvarchar(20) = NULL,
    @Descripcion_Maria nvarchar(max) = NULL,
    @observacion1 nvarchar(1000) = NULL,
    @observacion2 nvarchar(1000) = NULL,
    @observacion3 nvarchar(1000) = NULL,
    @observacion4 nvarchar(1000) = NULL,
    @observacion5 nvarchar(1000) = NULL,
    @observacion6 nvarchar(1000) = NULL,
    @observacion7 nvarchar(1000) = NULL,
    @observacion8 nvarchar(1000) = NULL,
    @BienDeUso nvarchar(10) = NULL,
    @codigoean nvarchar(50) = NULL,
    @ITFILLER nvarchar(50) = NULL,
    @IdNormasOrigenNCM nvarchar(50) = NULL,
    @IdNormasOrigenNALADISA nvarchar(50) = NULL
AS
BEGIN
    UPDATE catarticulos SET
        ncm = @ncm,
        IdUnidad = @IdUnidad,
        EstadoMerc = @EstadoMerc,
        Preciounitario = @Preciounitario,
        IdPais = @IdPais,
        Sufijos = @Sufijos,
        descripcion = @descripcion,
        otros = @otros,
        ArtKgUnitario = @ArtKgUnitario,
        usuario = @usuario,
        fecha = @fecha,
        naladisa = @naladisa,
        Descripcion_Maria = @Descripcion_Maria,
        observacion1 = @observacion1,
        observacion2 = @observacion2,
        observacion3 = @observacion3,
        observacion4 = @observacion4,
        observacion5 = @observacion5,
        observacion6 = @observacion6,
        observacion7 = @observacion7,
        observacion8 = @observacion8,
        Biendeuso = @BienDeUso,
        codigoean = @codigoean,
        ITFILLER = @ITFILLER,
        IDNormasOrigenNCM = @IdNormasOrigenNCM,
        IDNormasOrigenNALADISA = @IdNormasOrigenNALADISA
    WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IDARTICULO
END
GO

CREATE PROCEDURE sp_catarticulosDelete
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(100) = NULL
AS
BEGIN
    DELETE FROM catarticulos WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IDARTICULO
END
GO

-- selectBy: each filter given restricts the result (a string that is neither NULL nor '', a
-- number that is neither NULL nor 0); fecha keeps the articles changed on or after it.
CREATE PROCEDURE sp_catarticulosLoadDynamically
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(100) = NULL,
    @ncm nvarchar(15) = NULL,
    @IdUnidad nvarchar(10) = NULL,
    @Cantidad float = NULL,
    @Preciounitario float = NULL,
    @Estadistica nvarchar(50) = NULL,
    @valorrelacionestadistica float = NULL,
    @IdPais nvarchar(10) = NULL,
    @EstadoMerc nvarchar(1) = NULL,
    @Sufijos nvarchar(1000) = NULL,
    @descripcion nvarchar(max) = NULL,
    @Biendeuso nvarchar(10) = NULL,
    @codprorrateo nvarchar(50) = NULL,
    @insumostemp nvarchar(50) = NULL,
    @insumosacons nvarchar(50) = NULL,
    @cancelaciones nvarchar(50) = NULL,
    @cancCantidad nvarchar(50) = NULL,
    @cancnroitem nvarchar(50) = NULL,
    @cancnrosubitem nvarchar(50) = NULL,
    @deresp nvarchar(50) = NULL,
    @valorderesp nvarchar(50) = NULL,
    @lapi nvarchar(50) = NULL,
    @KGNETO float = NULL,
    @FOB float = NULL,
    @ITFILLER nvarchar(50) = NULL,
    @otros nvarchar(max) = NULL,
    @codigoean nvarchar(50) = NULL,
    @ArtKgUnitario float = NULL,
    @ONCCACategoria nvarchar(50) = NULL,
    @ONCCACortes nvarchar(50) = NULL,
    @usuario nvarchar(256) = NULL,
    @fecha datetime = NULL,
    @estado nvarchar(10) = NULL,
    @idpaisproc nvarchar(10) = NULL,
    @naladisa nvarchar(20) = NULL,
    @Descripcion_Maria nvarchar(max) = NULL,
    @observacion1 nvarchar(1000) = NULL,
    @observacion2 nvarchar(1000) = NULL,
    @observacion3 nvarchar(1000) = NULL,
    @observacion4 nvarchar(1000) = NULL,
    @observacion5 nvarchar(1000) = NULL,
    @observacion6 nvarchar(1000) = NULL,
    @observacion7 nvarchar(1000) = NULL,
    @observacion8 nvarchar(1000) = NULL,
    @observacion9 nvarchar(1000) = NULL,
    @IdArticuloParte nvarchar(100) = NULL,
    @DescripcionParte nvarchar(1000) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT
        c.IdCatalogo, c.IDARTICULO, c.ncm, c.IdUnidad, c.Cantidad, c.Preciounitario, c.Estadistica,
        c.valorrelacionestadistica, c.IdPais, c.EstadoMerc, c.Sufijos, c.descripcion, c.Biendeuso,
        c.codprorrateo, c.insumostemp, c.insumosacons, c.cancelaciones, c.cancCantidad, c.cancnroitem,
        c.cancnrosubitem, c.deresp, c.valorderesp, c.lapi, c.KGNETO, c.FOB, c.ITFILLER, c.otros,
        c.codigoean, c.ArtKgUnitario, c.ONCCACategoria, c.ONCCACortes, c.usuario, c.fecha, c.estado,
        c.idpaisproc, c.naladisa, c.Descripcion_Maria, c.observacion1, c.observacion2, c.observacion3,
        c.observacion4, c.observacion5, c.observacion6, c.observacion7, c.observacion8, c.observacion9,
        c.IDNormasOrigenNCM, c.IDNormasOrigenNALADISA,
        LNA = L.anexo,
        chas = n.[076],
        intervencionesUsuario = STUFF((SELECT DISTINCT ',' + i.Nombre
            FROM Intervenciones i
            INNER JOIN IntervencionesCatarticulos ic ON ic.IdIntervencion = i.GeneradorId
            WHERE ic.IdCatalogo = c.IdCatalogo AND ic.IdArticulo = c.IDARTICULO
            FOR XML PATH('')), 1, 1, ''),
        intervencionesNCM = (SELECT CASE WHEN LEN(x.IntervencionesNCM) > 0
                THEN RIGHT(x.IntervencionesNCM, LEN(x.IntervencionesNCM) - 1) ELSE '' END
            FROM (SELECT CASE WHEN p.[052] = '*' THEN ',Seguridad Electrica' ELSE '' END
                + CASE WHEN p.[019] IS NULL THEN '' ELSE ',Reintegros' END
                + CASE WHEN EXISTS (SELECT * FROM LNAPosicionesRes5 l WHERE l.posicion = p.POSICION_ARANCELARIA) THEN ',LNA' ELSE '' END
                + CASE WHEN EXISTS (SELECT * FROM DJCP d WHERE LEFT(d.ncm, 10) = LEFT(p.POSICION_ARANCELARIA, 10)) THEN ',DJCP' ELSE '' END
                + CASE WHEN EXISTS (SELECT * FROM NCM_DUMPING nd WHERE nd.ncm = p.POSICION_ARANCELARIA) THEN ',Dumping' ELSE '' END
                + CASE WHEN EXISTS (SELECT * FROM NCM_BienDeCapital b WHERE b.NCM = p.POSICION_ARANCELARIA) THEN ',Bien de Capital' ELSE '' END
                    AS IntervencionesNCM
                FROM ncm p WHERE p.POSICION_ARANCELARIA = c.ncm) AS x),
        BDCapital = CASE WHEN bk.NCM IS NOT NULL THEN '*' END
    FROM catarticulos c
    LEFT JOIN LNAPosicionesRes5 L ON L.posicion = c.ncm
    LEFT JOIN ncm n ON n.POSICION_ARANCELARIA = c.ncm
    LEFT JOIN NCM_BienDeCapital bk ON bk.NCM = c.ncm
    WHERE (@IdCatalogo IS NULL OR @IdCatalogo = '' OR c.IdCatalogo = @IdCatalogo)
        AND (@IDARTICULO IS NULL OR @IDARTICULO = '' OR c.IDARTICULO = @IDARTICULO)
        AND (@ncm IS NULL OR @ncm = '' OR c.ncm = @ncm)
        AND (@IdUnidad IS NULL OR @IdUnidad = '' OR c.IdUnidad = @IdUnidad)
        AND (@Cantidad IS NULL OR @Cantidad = 0 OR c.Cantidad = @Cantidad)
        AND (@Preciounitario IS NULL OR @Preciounitario = 0 OR c.Preciounitario = @Preciounitario)
        AND (@Estadistica IS NULL OR @Estadistica = '' OR c.Estadistica = @Estadistica)
        AND (@valorrelacionestadistica IS NULL OR @valorrelacionestadistica = 0 OR c.valorrelacionestadistica = @valorrelacionestadistica)
        AND (@IdPais IS NULL OR @IdPais = '' OR c.IdPais = @IdPais)
        AND (@EstadoMerc IS NULL OR @EstadoMerc = '' OR c.EstadoMerc = @EstadoMerc)
        AND (@Sufijos IS NULL OR @Sufijos = '' OR c.Sufijos = @Sufijos)
        AND (@descripcion IS NULL OR @descripcion = '' OR c.descripcion = @descripcion)
        AND (@Biendeuso IS NULL OR @Biendeuso = '' OR c.Biendeuso = @Biendeuso)
        AND (@codprorrateo IS NULL OR @codprorrateo = '' OR c.codprorrateo = @codprorrateo)
        AND (@insumostemp IS NULL OR @insumostemp = '' OR c.insumostemp = @insumostemp)
        AND (@insumosacons IS NULL OR @insumosacons = '' OR c.insumosacons = @insumosacons)
        AND (@cancelaciones IS NULL OR @cancelaciones = '' OR c.cancelaciones = @cancelaciones)
        AND (@cancCantidad IS NULL OR @cancCantidad = '' OR c.cancCantidad = @cancCantidad)
        AND (@cancnroitem IS NULL OR @cancnroitem = '' OR c.cancnroitem = @cancnroitem)
        AND (@cancnrosubitem IS NULL OR @cancnrosubitem = '' OR c.cancnrosubitem = @cancnrosubitem)
        AND (@deresp IS NULL OR @deresp = '' OR c.deresp = @deresp)
        AND (@valorderesp IS NULL OR @valorderesp = '' OR c.valorderesp = @valorderesp)
        AND (@lapi IS NULL OR @lapi = '' OR c.lapi = @lapi)
        AND (@KGNETO IS NULL OR @KGNETO = 0 OR c.KGNETO = @KGNETO)
        AND (@FOB IS NULL OR @FOB = 0 OR c.FOB = @FOB)
        AND (@ITFILLER IS NULL OR @ITFILLER = '' OR c.ITFILLER = @ITFILLER)
        AND (@otros IS NULL OR @otros = '' OR c.otros = @otros)
        AND (@codigoean IS NULL OR @codigoean = '' OR c.codigoean = @codigoean)
        AND (@ArtKgUnitario IS NULL OR @ArtKgUnitario = 0 OR c.ArtKgUnitario = @ArtKgUnitario)
        AND (@ONCCACategoria IS NULL OR @ONCCACategoria = '' OR c.ONCCACategoria = @ONCCACategoria)
        AND (@ONCCACortes IS NULL OR @ONCCACortes = '' OR c.ONCCACortes = @ONCCACortes)
        AND (@usuario IS NULL OR @usuario = '' OR c.usuario = @usuario)
        AND (@fecha IS NULL OR c.fecha >= @fecha)
        AND (@estado IS NULL OR @estado = '' OR c.estado = @estado)
        AND (@idpaisproc IS NULL OR @idpaisproc = '' OR c.idpaisproc = @idpaisproc)
        AND (@naladisa IS NULL OR @naladisa = '' OR c.naladisa = @naladisa)
        AND (@Descripcion_Maria IS NULL OR @Descripcion_Maria = '' OR c.Descripcion_Maria = @Descripcion_Maria)
        AND (@observacion1 IS NULL OR @observacion1 = '' OR c.observacion1 = @observacion1)
        AND (@observacion2 IS NULL OR @observacion2 = '' OR c.observacion2 = @observacion2)
        AND (@observacion3 IS NULL OR @observacion3 = '' OR c.observacion3 = @observacion3)
        AND (@observacion4 IS NULL OR @observacion4 = '' OR c.observacion4 = @observacion4)
        AND (@observacion5 IS NULL OR @observacion5 = '' OR c.observacion5 = @observacion5)
        AND (@observacion6 IS NULL OR @observacion6 = '' OR c.observacion6 = @observacion6)
        AND (@observacion7 IS NULL OR @observacion7 = '' OR c.observacion7 = @observacion7)
        AND (@observacion8 IS NULL OR @observacion8 = '' OR c.observacion8 = @observacion8)
        AND (@observacion9 IS NULL OR @observacion9 = '' OR c.observacion9 = @observacion9)
        AND (@IdArticuloParte IS NULL OR c.IDARTICULO LIKE '%' + @IdArticuloParte + '%')
        AND (@DescripcionParte IS NULL OR c.descripcion LIKE '%' + @DescripcionParte + '%')
    ORDER BY c.IdCatalogo, c.IDARTICULO
END
GO

-- selectAll: sp_catarticulosLoadDynamically with no filter.
CREATE PROCEDURE sp_catarticulosLoadAll
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadDynamically
END
GO

-- save (mass load): updates the article's loaded columns, or adds the article when it is new.
-- Gives the affected-row count (no NOCOUNT).
CREATE PROCEDURE ActualizarArticulo_CargaMasiva
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(100) = NULL,
    @Descripcion nvarchar(max) = NULL,
    @Descripcion_Maria nvarchar(max) = NULL,
    @NCM nvarchar(15) = NULL,
    @IdPais nvarchar(10) = NULL,
    @KgUnitario float = NULL,
    @Usuario nvarchar(256) = NULL,
    @fecha datetime = NULL,
    @EstadoMercaderia nvarchar(1) = NULL,
    @sufijos nvarchar(1000) = NULL,
    @IdUnidad nvarchar(10) = NULL,
    @observacion1 nvarchar(1000) = NULL,
    @observacion2 nvarchar(1000) = NULL,
    @observacion3 nvarchar(1000) = NULL,
    @observacion4 nvarchar(1000) = NULL,
    @observacion5 nvarchar(1000) = NULL,
    @observacion6 nvarchar(1000) = NULL,
    @observacion7 nvarchar(1000) = NULL,
    @observacion8 nvarchar(1000) = NULL,
    @observacion9 nvarchar(1000) = NULL,
    @estado nvarchar(10) = NULL,
    @codigoean nvarchar(50) = NULL
AS
BEGIN
    IF EXISTS (SELECT * FROM catarticulos WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IdArticulo)
        UPDATE catarticulos SET
            descripcion = @Descripcion,
            Descripcion_Maria = @Descripcion_Maria,
            ncm = @NCM,
            IdPais = @IdPais,
            ArtKgUnitario = @KgUnitario,
            usuario = @Usuario,
            fecha = @fecha,
            EstadoMerc = @EstadoMercaderia,
            Sufijos = @sufijos,
            IdUnidad = @IdUnidad,
            observacion1 = @observacion1,
            observacion2 = @observacion2,
            observacion3 = @observacion3,
            observacion4 = @observacion4,
            observacion5 = @observacion5,
            observacion6 = @observacion6,
            observacion7 = @observacion7,
            observacion8 = @observacion8,
            observacion9 = @observacion9,
            estado = @estado,
            codigoean = @codigoean
        WHERE IdCatalogo = @IdCatalogo AND IDARTICULO = @IdArticulo
    ELSE
        INSERT INTO catarticulos (IdCatalogo, IDARTICULO, descripcion, Descripcion_Maria, ncm, IdPais, ArtKgUnitario,
            usuario, fecha, EstadoMerc, Sufijos, IdUnidad, observacion1, observacion2, observacion3,
            observacion4, observacion5, observacion6, observacion7, observacion8, observacion9,
            estado, codigoean)
        VALUES (@IdCatalogo, @IdArticulo, @Descripcion, @Descripcion_Maria, @NCM, @IdPais, @KgUnitario,
            @Usuario, @fecha, @EstadoMercaderia, @sufijos, @IdUnidad, @observacion1, @observacion2,
            @observacion3, @observacion4, @observacion5, @observacion6, @observacion7,
            @observacion8, @observacion9, @estado, @codigoean)
END
GO

-- Suffixes of a position and of each of its parent levels: sufidos.sim holds the position
-- cut to 2, 4, 7 or 10 characters and padded with the NNNN.NN.NN.NNN layout, or a full position.
CREATE PROCEDURE ObtenerSufijos
    @Posicion nvarchar(15) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT sim, SUFIJO, DETALLE FROM sufidos
    WHERE sim IN (LEFT(@Posicion, 2) + '  .  .  .   ', LEFT(@Posicion, 4) + '.  .  .   ',
        LEFT(@Posicion, 7) + '.  .   ', LEFT(@Posicion, 10) + '.   ', LEFT(@Posicion, 14), @Posicion)
    ORDER BY sim, SUFIJO
END
GO

-- selectByArticulo: the articles whose number contains @idArticulo, with the columns of the searches.
CREATE PROCEDURE sp_catarticulosLoadByIdArticulo
    @idArticulo nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadDynamically @IdArticuloParte = @idArticulo
END
GO

-- selectByDescripcion: the articles whose description contains @descripcion.
CREATE PROCEDURE sp_catarticulosLoadByDescripcion
    @descripcion nvarchar(1000) = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadDynamically @DescripcionParte = @descripcion
END
GO

-- Excel exports (loadcatarticulosParaExcel): idarticulo_anexo and descripcion_anexo list the
-- article's attached numbers and descriptions; LNA is the position's licence annex, as in the
-- searches; anexo is the annex the LNA report recorded on the article (anexoLNA).
-- The articles of the catalogue changed in [@FechaDesde, @FechaHasta]; a NULL bound is open. With
-- @SoloConUso = 1, only those that a declared item (subitems) uses.
CREATE PROCEDURE sp_catarticulosLoadByIdCatalogoParaExcelFechas
    @IdCatalogo nvarchar(50) = NULL,
    @FechaDesde datetime = NULL,
    @FechaHasta datetime = NULL,
    @SoloConUso bit = 0
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.IdCatalogo, c.IDARTICULO, c.ncm, c.IdPais, c.Sufijos, c.descripcion, c.otros, c.ArtKgUnitario,
        c.usuario, c.fecha, c.naladisa, c.Descripcion_Maria, c.codigoean,
        c.observacion1, c.observacion2, c.observacion3, c.observacion4, c.observacion5, c.observacion6,
        c.observacion7, c.observacion8, c.observacion9,
        idarticulo_anexo = STUFF((SELECT ',' + ia.IdArticulo_Anexo FROM IdArticulo_Anexo ia
            WHERE ia.IdCatalogo = c.IdCatalogo AND ia.IdArticulo = c.IDARTICULO FOR XML PATH('')), 1, 1, ''),
        descripcion_anexo = STUFF((SELECT '; ' + da.Descripcion_Anexo FROM Desripcion_Anexo da
            WHERE da.IdCatalogo = c.IdCatalogo AND da.IdArticulo = c.IDARTICULO FOR XML PATH('')), 1, 2, ''),
        LNA = L.anexo,
        anexo = c.anexoLNA,
        BienDeCapital = CASE WHEN bk.NCM IS NOT NULL THEN '*' END
    FROM catarticulos c
    LEFT JOIN LNAPosicionesRes5 L ON L.posicion = c.ncm
    LEFT JOIN NCM_BienDeCapital bk ON bk.NCM = c.ncm
    WHERE c.IdCatalogo = @IdCatalogo
        AND (@FechaDesde IS NULL OR c.fecha >= @FechaDesde)
        AND (@FechaHasta IS NULL OR c.fecha <= @FechaHasta)
        AND (@SoloConUso = 0 OR EXISTS (SELECT * FROM subitems s WHERE s.IdCatalogo = c.IdCatalogo AND s.IDARTICULO = c.IDARTICULO))
    ORDER BY c.IDARTICULO
END
GO

CREATE PROCEDURE sp_catarticulosLoadByIdCatalogoParaExcel
    @IdCatalogo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadByIdCatalogoParaExcelFechas @IdCatalogo
END
GO

-- The articles of the catalogue changed since @FechaDesde that a declared item (subitems) uses.
CREATE PROCEDURE sp_catarticulosLoadArtConUsoParaExcel
    @IdCatalogo nvarchar(50) = NULL,
    @FechaDesde datetime = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadByIdCatalogoParaExcelFechas @IdCatalogo, @FechaDesde, NULL, 1
END
GO

-- Reduced Excel export (loadcatarticulosParaExcelReducida): no warning text is kept (TextoAviso NULL).
-- The articles of the catalogue changed in [@desde, @hasta]; a NULL bound is open.
CREATE PROCEDURE sp_catarticulosLoadByIdCatalogoParaExcelReducidoFechas
    @IdCatalogo nvarchar(50) = NULL,
    @desde datetime = NULL,
    @hasta datetime = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.IdCatalogo, c.IDARTICULO, c.ncm, c.fecha, c.codigoean, c.observacion1, c.observacion2,
        TextoAviso = CAST(NULL AS nvarchar(100)),
        LNA = L.anexo,
        anexo = c.anexoLNA,
        BienDeCapital = CASE WHEN bk.NCM IS NOT NULL THEN '*' END
    FROM catarticulos c
    LEFT JOIN LNAPosicionesRes5 L ON L.posicion = c.ncm
    LEFT JOIN NCM_BienDeCapital bk ON bk.NCM = c.ncm
    WHERE c.IdCatalogo = @IdCatalogo
        AND (@desde IS NULL OR c.fecha >= @desde)
        AND (@hasta IS NULL OR c.fecha <= @hasta)
    ORDER BY c.IDARTICULO
END
GO

CREATE PROCEDURE sp_catarticulosLoadByIdCatalogoParaExcelReducido
    @IdCatalogo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    EXEC sp_catarticulosLoadByIdCatalogoParaExcelReducidoFechas @IdCatalogo
END
GO

-- ===== end articulos =====

-- ===== anexos =====
-- Annex descriptions, attached articles and attachments of a catalogue article.

CREATE TABLE Desripcion_Anexo (
    IdDescripcion int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdCatalogo nvarchar(50) NULL,
    IdArticulo nvarchar(50) NULL,
    Descripcion_Anexo nvarchar(max) NULL
)
GO

CREATE INDEX IX_Desripcion_Anexo_Articulo ON Desripcion_Anexo (IdCatalogo, IdArticulo)
GO

CREATE TABLE IdArticulo_Anexo (
    IdCatalogo nvarchar(50) NOT NULL,
    IdArticulo nvarchar(50) NOT NULL,
    IdArticulo_Anexo nvarchar(50) NOT NULL,
    CONSTRAINT PK_IdArticulo_Anexo PRIMARY KEY (IdCatalogo, IdArticulo, IdArticulo_Anexo)
)
GO

CREATE TABLE AdjuntosCatarticulos (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdCatalogo nvarchar(50) NULL,
    IDARTICULO nvarchar(50) NULL,
    ArchivoNombre nvarchar(255) NULL,
    Descripcion nvarchar(max) NULL,
    ArchivoBinario varbinary(max) NULL
)
GO

-- Desripcion_Anexo procedures. @Return and @IdDescripcion are OUTPUT parameters read by the
-- callers (@Return > 0 = rejected). Update, Delete and deleteALL leave NOCOUNT off: the callers
-- return the affected row count.

CREATE PROCEDURE sp_Desripcion_AnexoInsert
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @Descripcion_Anexo nvarchar(max) = NULL,
    @IdDescripcion int = NULL OUTPUT,
    @Return int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF @IdCatalogo IS NULL OR @IdArticulo IS NULL
    BEGIN
        SET @IdDescripcion = 0
        SET @Return = 1
        RETURN 1
    END
    INSERT INTO Desripcion_Anexo (IdCatalogo, IdArticulo, Descripcion_Anexo)
    VALUES (@IdCatalogo, @IdArticulo, @Descripcion_Anexo)
    SET @IdDescripcion = SCOPE_IDENTITY()
    SET @Return = 0
    RETURN 0
END
GO

-- Without @IdDescripcion the description of the catalogue and
-- article pair is rewritten.
CREATE PROCEDURE sp_Desripcion_AnexoUpdate
    @IdDescripcion int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @Descripcion_Anexo nvarchar(max) = NULL
AS
BEGIN
    IF @IdDescripcion IS NULL
    BEGIN
        UPDATE Desripcion_Anexo SET Descripcion_Anexo = @Descripcion_Anexo
        WHERE IdCatalogo = @IdCatalogo AND IdArticulo = @IdArticulo
    END
    ELSE
    BEGIN
        UPDATE Desripcion_Anexo SET IdCatalogo = @IdCatalogo, IdArticulo = @IdArticulo,
            Descripcion_Anexo = @Descripcion_Anexo
        WHERE IdDescripcion = @IdDescripcion
    END
END
GO

-- Without @IdDescripcion the rows of the catalogue and article pair are deleted,
-- only those with that description when one is given.
CREATE PROCEDURE sp_Desripcion_AnexoDelete
    @IdDescripcion int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @Descripcion_Anexo nvarchar(max) = NULL
AS
BEGIN
    IF @IdDescripcion IS NULL
    BEGIN
        DELETE FROM Desripcion_Anexo
        WHERE IdCatalogo = @IdCatalogo AND IdArticulo = @IdArticulo
          AND (@Descripcion_Anexo IS NULL OR Descripcion_Anexo = @Descripcion_Anexo)
    END
    ELSE
    BEGIN
        DELETE FROM Desripcion_Anexo WHERE IdDescripcion = @IdDescripcion
    END
END
GO

CREATE PROCEDURE sp_Desripcion_AnexodeleteALL
    @idcatalogo nvarchar(50) = NULL,
    @idarticulo nvarchar(50) = NULL
AS
BEGIN
    DELETE FROM Desripcion_Anexo WHERE IdCatalogo = @idcatalogo AND IdArticulo = @idarticulo
END
GO

CREATE PROCEDURE sp_Desripcion_AnexoLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdDescripcion, IdCatalogo, IdArticulo, Descripcion_Anexo FROM Desripcion_Anexo
END
GO

CREATE PROCEDURE sp_Desripcion_AnexoLoadByPrimaryKey
    @IdDescripcion int = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdDescripcion, IdCatalogo, IdArticulo, Descripcion_Anexo FROM Desripcion_Anexo
    WHERE IdDescripcion = @IdDescripcion
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_Desripcion_AnexoLoadDynamically
    @IdDescripcion int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @Descripcion_Anexo nvarchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdDescripcion, IdCatalogo, IdArticulo, Descripcion_Anexo FROM Desripcion_Anexo
    WHERE (@IdDescripcion IS NULL OR IdDescripcion = @IdDescripcion)
      AND (@IdCatalogo IS NULL OR IdCatalogo = @IdCatalogo)
      AND (@IdArticulo IS NULL OR IdArticulo = @IdArticulo)
      AND (@Descripcion_Anexo IS NULL OR Descripcion_Anexo = @Descripcion_Anexo)
END
GO

-- Partial match (LIKE) on the strings given; NULL does not filter.
CREATE PROCEDURE sp_Desripcion_AnexoLoadSearch
    @IdDescripcion int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @Descripcion_Anexo nvarchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdDescripcion, IdCatalogo, IdArticulo, Descripcion_Anexo FROM Desripcion_Anexo
    WHERE (@IdDescripcion IS NULL OR IdDescripcion = @IdDescripcion)
      AND (@IdCatalogo IS NULL OR IdCatalogo LIKE '%' + @IdCatalogo + '%')
      AND (@IdArticulo IS NULL OR IdArticulo LIKE '%' + @IdArticulo + '%')
      AND (@Descripcion_Anexo IS NULL OR Descripcion_Anexo LIKE '%' + @Descripcion_Anexo + '%')
END
GO

-- IdArticulo_Anexo procedures. @Return is an OUTPUT parameter (> 0 = rejected: key incomplete or
-- already there).

CREATE PROCEDURE sp_IdArticulo_AnexoInsert
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @IdArticulo_Anexo nvarchar(50) = NULL,
    @Return int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF @IdCatalogo IS NULL OR @IdArticulo IS NULL OR @IdArticulo_Anexo IS NULL
    BEGIN
        SET @Return = 1
        RETURN 1
    END
    IF EXISTS (SELECT 1 FROM IdArticulo_Anexo WHERE IdCatalogo = @IdCatalogo
               AND IdArticulo = @IdArticulo AND IdArticulo_Anexo = @IdArticulo_Anexo)
    BEGIN
        SET @Return = 2
        RETURN 2
    END
    INSERT INTO IdArticulo_Anexo (IdCatalogo, IdArticulo, IdArticulo_Anexo)
    VALUES (@IdCatalogo, @IdArticulo, @IdArticulo_Anexo)
    SET @Return = 0
    RETURN 0
END
GO

-- Every column is part of the key: the row is rewritten with its own values (1 if it exists).
CREATE PROCEDURE sp_IdArticulo_AnexoUpdate
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @IdArticulo_Anexo nvarchar(50) = NULL
AS
BEGIN
    UPDATE IdArticulo_Anexo SET IdArticulo_Anexo = @IdArticulo_Anexo
    WHERE IdCatalogo = @IdCatalogo AND IdArticulo = @IdArticulo AND IdArticulo_Anexo = @IdArticulo_Anexo
END
GO

CREATE PROCEDURE sp_IdArticulo_AnexoDelete
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @IdArticulo_Anexo nvarchar(50) = NULL
AS
BEGIN
    DELETE FROM IdArticulo_Anexo
    WHERE IdCatalogo = @IdCatalogo AND IdArticulo = @IdArticulo AND IdArticulo_Anexo = @IdArticulo_Anexo
END
GO

CREATE PROCEDURE sp_IdArticulo_AnexoLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdCatalogo, IdArticulo, IdArticulo_Anexo FROM IdArticulo_Anexo
END
GO

CREATE PROCEDURE sp_IdArticulo_AnexoLoadByPrimaryKey
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @IdArticulo_Anexo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdCatalogo, IdArticulo, IdArticulo_Anexo FROM IdArticulo_Anexo
    WHERE IdCatalogo = @IdCatalogo AND IdArticulo = @IdArticulo AND IdArticulo_Anexo = @IdArticulo_Anexo
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_IdArticulo_AnexoLoadDynamically
    @IdCatalogo nvarchar(50) = NULL,
    @IdArticulo nvarchar(50) = NULL,
    @IdArticulo_Anexo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT IdCatalogo, IdArticulo, IdArticulo_Anexo FROM IdArticulo_Anexo
    WHERE (@IdCatalogo IS NULL OR IdCatalogo = @IdCatalogo)
      AND (@IdArticulo IS NULL OR IdArticulo = @IdArticulo)
      AND (@IdArticulo_Anexo IS NULL OR IdArticulo_Anexo = @IdArticulo_Anexo)
END
GO

-- AdjuntosCatarticulos procedures. @ID is an OUTPUT parameter of the insert; the status is the
-- RETURN value (> 0 = rejected). The readers' @ArchivoBinario is nvarchar because callers send
-- DBNull as nvarchar; it does not filter.

CREATE PROCEDURE sp_AdjuntosCatarticulosInsert
    @ID int = NULL OUTPUT,
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(50) = NULL,
    @ArchivoNombre nvarchar(255) = NULL,
    @Descripcion nvarchar(max) = NULL,
    @ArchivoBinario varbinary(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @IdCatalogo IS NULL OR @IDARTICULO IS NULL
    BEGIN
        SET @ID = 0
        RETURN 1
    END
    INSERT INTO AdjuntosCatarticulos (IdCatalogo, IDARTICULO, ArchivoNombre, Descripcion, ArchivoBinario)
    VALUES (@IdCatalogo, @IDARTICULO, @ArchivoNombre, @Descripcion, @ArchivoBinario)
    SET @ID = SCOPE_IDENTITY()
    RETURN 0
END
GO

CREATE PROCEDURE sp_AdjuntosCatarticulosUpdate
    @ID int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(50) = NULL,
    @ArchivoNombre nvarchar(255) = NULL,
    @Descripcion nvarchar(max) = NULL,
    @ArchivoBinario varbinary(max) = NULL
AS
BEGIN
    UPDATE AdjuntosCatarticulos SET IdCatalogo = @IdCatalogo, IDARTICULO = @IDARTICULO,
        ArchivoNombre = @ArchivoNombre, Descripcion = @Descripcion, ArchivoBinario = @ArchivoBinario
    WHERE ID = @ID
END
GO

CREATE PROCEDURE sp_AdjuntosCatarticulosDelete
    @ID int = NULL
AS
BEGIN
    DELETE FROM AdjuntosCatarticulos WHERE ID = @ID
END
GO

CREATE PROCEDURE sp_AdjuntosCatarticulosLoadAll
AS
BEGIN
    SET NOCOUNT ON
    SELECT ID, IdCatalogo, IDARTICULO, ArchivoNombre, Descripcion FROM AdjuntosCatarticulos
END
GO

CREATE PROCEDURE sp_AdjuntosCatarticulosLoadByPrimaryKey
    @ID int = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT ID, IdCatalogo, IDARTICULO, ArchivoNombre, Descripcion, ArchivoBinario
    FROM AdjuntosCatarticulos WHERE ID = @ID
END
GO

-- Exact match on every parameter given; NULL does not filter.
CREATE PROCEDURE sp_AdjuntosCatarticulosLoadDynamically
    @ID int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(50) = NULL,
    @ArchivoNombre nvarchar(255) = NULL,
    @Descripcion nvarchar(max) = NULL,
    @ArchivoBinario nvarchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT ID, IdCatalogo, IDARTICULO, ArchivoNombre, Descripcion FROM AdjuntosCatarticulos
    WHERE (@ID IS NULL OR ID = @ID)
      AND (@IdCatalogo IS NULL OR IdCatalogo = @IdCatalogo)
      AND (@IDARTICULO IS NULL OR IDARTICULO = @IDARTICULO)
      AND (@ArchivoNombre IS NULL OR ArchivoNombre = @ArchivoNombre)
      AND (@Descripcion IS NULL OR Descripcion = @Descripcion)
END
GO

-- Partial match (LIKE) on the strings given; NULL does not filter.
CREATE PROCEDURE sp_AdjuntosCatarticulosLoadSearch
    @ID int = NULL,
    @IdCatalogo nvarchar(50) = NULL,
    @IDARTICULO nvarchar(50) = NULL,
    @ArchivoNombre nvarchar(255) = NULL,
    @Descripcion nvarchar(max) = NULL,
    @ArchivoBinario nvarchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT ID, IdCatalogo, IDARTICULO, ArchivoNombre, Descripcion FROM AdjuntosCatarticulos
    WHERE (@ID IS NULL OR ID = @ID)
      AND (@IdCatalogo IS NULL OR IdCatalogo LIKE '%' + @IdCatalogo + '%')
      AND (@IDARTICULO IS NULL OR IDARTICULO LIKE '%' + @IDARTICULO + '%')
      AND (@ArchivoNombre IS NULL OR ArchivoNombre LIKE '%' + @ArchivoNombre + '%')
      AND (@Descripcion IS NULL OR Descripcion LIKE '%' + @Descripcion + '%')
END
GO


-- ===== end anexos =====

-- ===== documentos =====
-- Documents (certificates, licences...) linked to catalogue articles, the change history of
-- articles, the units and declarations the NCM reports join, the country tax by position, and
-- the LNA report procedures. The wildcard positions (comodines) are the Comodin = 1 rows of
-- LNAPosicionesRes5 (section articulos).

-- Id is given by the caller; inserted positionally (Id, Nombre, CodigoMaria).
CREATE TABLE TipoDocumento (
    Id int NOT NULL PRIMARY KEY,
    Nombre nvarchar(100) NOT NULL,
    CodigoMaria nvarchar(50) NOT NULL
)
GO

-- Inserted positionally after the identity: exactly these columns, in this order.
CREATE TABLE Documentos (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TipoDocumentoId int NOT NULL,
    Numero nvarchar(100) NOT NULL,
    Descripcion nvarchar(1000) NULL,
    FechaVencimiento datetime NOT NULL,
    Ncm nvarchar(15) NULL,
    Descripcion2 nvarchar(1000) NULL
)
GO

-- Inserted positionally: (catalogue, article, document).
CREATE TABLE DocumentosArticulos (
    IdCatalogo nvarchar(50) NOT NULL,
    IDARTICULO nvarchar(100) NOT NULL,
    IdDocumento int NOT NULL,
    PRIMARY KEY (IdDocumento, IdCatalogo, IDARTICULO)
)
GO

CREATE TABLE CataHistorico (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IDCatalogo nvarchar(50) NOT NULL,
    IDArticulo nvarchar(100) NOT NULL,
    FechaModificacion datetime NOT NULL,
    Usuario nvarchar(256) NOT NULL,
    Observaciones nvarchar(max) NULL
)
GO

-- Units of measure (catarticulos.IdUnidad, subitems.IdUnidad).
CREATE TABLE unidades (
    id nvarchar(10) NOT NULL PRIMARY KEY,
    Descripcion nvarchar(100) NOT NULL
)
GO

-- Declarations (interno) and their client.
CREATE TABLE caratula (
    interno nvarchar(50) NOT NULL PRIMARY KEY,
    cuitcliente nvarchar(13) NULL
)
GO

-- INGBRU: the client's gross-income tax rate.
CREATE TABLE clientes (
    cuit nvarchar(13) NOT NULL PRIMARY KEY,
    INGBRU float NULL
)
GO

-- Country tax (impuesto PAIS) rate by position.
CREATE TABLE NCM_ImpuestoPais (
    NCM nvarchar(15) NOT NULL PRIMARY KEY,
    Porcentaje float NOT NULL
)
GO

-- The catalogue's articles that have, or had before the last refresh, a licence annex.
CREATE PROCEDURE sp_ReporteLNA
    @IdCatalogo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.IDARTICULO, c.anexoLNA, c.anexoLNAanterior, u.Descripcion AS Descripcion, c.ncm
    FROM catarticulos AS c LEFT JOIN unidades AS u ON u.id = c.IdUnidad
    WHERE c.IdCatalogo = @IdCatalogo
      AND (c.anexoLNA IS NOT NULL OR c.anexoLNAanterior IS NOT NULL)
    ORDER BY c.IDARTICULO
END
GO

-- Only the articles whose annex differs from the one before the last refresh.
CREATE PROCEDURE sp_ReporteLNAConCambios
    @IdCatalogo nvarchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.IDARTICULO, c.anexoLNA, c.anexoLNAanterior, u.Descripcion AS Descripcion, c.ncm
    FROM catarticulos AS c LEFT JOIN unidades AS u ON u.id = c.IdUnidad
    WHERE c.IdCatalogo = @IdCatalogo
      AND ISNULL(c.anexoLNA, '') <> ISNULL(c.anexoLNAanterior, '')
    ORDER BY c.IDARTICULO
END
GO

-- ===== end documentos =====
