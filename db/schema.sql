-- The database of DetailGridView (PostgreSQL, schema dbo): the tables, the functions that
-- GarreDor.Common.DatabaseUtil calls by name, and the starting rows. db/setup.sh loads it afresh.
DROP SCHEMA IF EXISTS dbo CASCADE;
CREATE SCHEMA dbo;

CREATE TABLE dbo.Company (Company_Code int PRIMARY KEY, Company_Name text NOT NULL);
CREATE TABLE dbo.GodownMast (Godown_Code int PRIMARY KEY, Godown_Name text NOT NULL, Company_Code int NOT NULL);
CREATE TABLE dbo.ProdMast (Prod_Code int PRIMARY KEY, Prod_Name text NOT NULL, Prod_MustMRP int NOT NULL DEFAULT 1);
CREATE TABLE dbo.BatchMast (
    Bat_BatchId int PRIMARY KEY,
    Bat_ProdCode int NOT NULL,
    Bat_BatchNo text NOT NULL,
    Bat_Qty numeric(18,2) NOT NULL DEFAULT 0,
    Bat_FreeQty numeric(18,2) NOT NULL DEFAULT 0,
    Bat_DueQty numeric(18,2) NOT NULL DEFAULT 0,
    Bat_BlockedQty numeric(18,2) NOT NULL DEFAULT 0,
    Bat_SaleRate numeric(18,2) NOT NULL DEFAULT 0,
    Bat_PurRate numeric(18,2) NOT NULL DEFAULT 0,
    Bat_MRP numeric(18,2) NOT NULL DEFAULT 0,
    Bat_PTR numeric(18,2) NOT NULL DEFAULT 0,
    Bat_PTS numeric(18,2) NOT NULL DEFAULT 0,
    Bat_SalDisc numeric(18,2) NOT NULL DEFAULT 0,
    Bat_AllowSales boolean NOT NULL DEFAULT true,
    Bat_GodownId int NOT NULL);
CREATE TABLE dbo.OfferMast (
    Off_BatchId int NOT NULL,
    Off_ProdCode int NOT NULL,
    Off_BasedOn text NOT NULL,
    Off_CompanyCode int NOT NULL,
    Off_Offer1Qty numeric(18,2) NOT NULL,
    Off_Offer1FQty numeric(18,2) NOT NULL,
    Off_Offer2Qty numeric(18,2) NOT NULL,
    Off_Offer2FQty numeric(18,2) NOT NULL,
    Off_Offer1Dis numeric(18,2) NOT NULL,
    Off_Offer2Dis numeric(18,2) NOT NULL,
    Off_FromDt date NOT NULL,
    Off_ToDt date NOT NULL,
    Off_Active boolean NOT NULL,
    PRIMARY KEY (Off_BatchId, Off_ProdCode, Off_BasedOn));
CREATE TABLE dbo.Configuration (Config_Key text PRIMARY KEY, Config_Value text NOT NULL);
CREATE TABLE dbo.YearEnd (Tran_Year int PRIMARY KEY, YearEnd_Done boolean NOT NULL);
CREATE TABLE dbo.TransFreeze (Freeze_Type int, Freeze_Code int, PRIMARY KEY (Freeze_Type, Freeze_Code));
CREATE TABLE dbo.MastersAudit (
    Audit_Id serial PRIMARY KEY,
    CompanyID int, MenuCode text, MasterCode text, Variables text, OldValue text, NewValue text,
    UserID int, SystemName text, RefOldValue text, RefNewValue text, Action text, EntryFrom text,
    Audit_Time timestamp NOT NULL);
CREATE TABLE dbo.OpeningStock (
    Op_BatchId int,
    Op_TranYear int,
    Op_CompanyCode int NOT NULL,
    Op_Qty numeric(18,2) NOT NULL,
    Op_SaleRate numeric(18,2) NOT NULL,
    Op_PurRate numeric(18,2) NOT NULL,
    Op_MRP numeric(18,2) NOT NULL,
    Op_UserId int NOT NULL,
    Op_SystemName text NOT NULL,
    PRIMARY KEY (Op_BatchId, Op_TranYear));
CREATE TABLE dbo.BatchSerial (Serial_Id serial PRIMARY KEY, Bat_BatchId int NOT NULL, SerialNo text NOT NULL);

-- The dates go as timestamp: a date would reach the caller as DateOnly, whose text has no time and
-- could be taken for GlobalVariables.DateFormat text by CommonUtil.GetDate.
CREATE FUNCTION dbo.GetOffer(off_batchid int, off_prodCode int, Off_Basedon text)
RETURNS TABLE (off_offer1qty numeric, off_offer1fqty numeric, off_offer2qty numeric, off_offer2fqty numeric,
               off_offer1Dis numeric, off_offer2Dis numeric, off_Fromdt timestamp, off_todt timestamp) AS $$
    SELECT Off_Offer1Qty, Off_Offer1FQty, Off_Offer2Qty, Off_Offer2FQty, Off_Offer1Dis, Off_Offer2Dis, Off_FromDt::timestamp, Off_ToDt::timestamp
    FROM dbo.OfferMast WHERE Off_BatchId = $1 AND Off_ProdCode = $2 AND Off_BasedOn = $3;
$$ LANGUAGE sql;

-- One offer a batch, product and basis: a later save replaces the earlier one.
CREATE FUNCTION dbo.SaveOffer(batchid int, prodcode int, companycode int, basedon text,
                              offer1qty numeric, offer1fqty numeric, offer2qty numeric, offer2fqty numeric,
                              offer1dis numeric, offer2dis numeric, fromdt date, todt date, active boolean)
RETURNS void AS $$
    INSERT INTO dbo.OfferMast VALUES ($1, $2, $4, $3, $5, $6, $7, $8, $9, $10, $11, $12, $13)
    ON CONFLICT (Off_BatchId, Off_ProdCode, Off_BasedOn) DO UPDATE SET
        Off_CompanyCode = EXCLUDED.Off_CompanyCode, Off_Offer1Qty = EXCLUDED.Off_Offer1Qty,
        Off_Offer1FQty = EXCLUDED.Off_Offer1FQty, Off_Offer2Qty = EXCLUDED.Off_Offer2Qty,
        Off_Offer2FQty = EXCLUDED.Off_Offer2FQty, Off_Offer1Dis = EXCLUDED.Off_Offer1Dis,
        Off_Offer2Dis = EXCLUDED.Off_Offer2Dis, Off_FromDt = EXCLUDED.Off_FromDt,
        Off_ToDt = EXCLUDED.Off_ToDt, Off_Active = EXCLUDED.Off_Active;
$$ LANGUAGE sql;

CREATE FUNCTION dbo.getBatchDtl(batchid int)
RETURNS TABLE (bat_batchid int, Bat_salerate numeric, bat_purrate numeric, bat_MRp numeric, bat_qty numeric,
               Bat_Dueqty numeric, Bat_blockedQty numeric, bat_allowsales boolean, Bat_PTR numeric, Bat_PTS numeric,
               Bat_Saldisc numeric, Bat_Godownid int, Prod_MustMRP int) AS $$
    SELECT b.Bat_BatchId, b.Bat_SaleRate, b.Bat_PurRate, b.Bat_MRP, b.Bat_Qty, b.Bat_DueQty, b.Bat_BlockedQty,
           b.Bat_AllowSales, b.Bat_PTR, b.Bat_PTS, b.Bat_SalDisc, b.Bat_GodownId, p.Prod_MustMRP
    FROM dbo.BatchMast b JOIN dbo.ProdMast p ON p.Prod_Code = b.Bat_ProdCode WHERE b.Bat_BatchId = $1;
$$ LANGUAGE sql;

-- GodownID "0" lists all the company's godowns.
CREATE FUNCTION dbo.getGodownMast(GodownID text, companyid int)
RETURNS TABLE (Godown_Code int, Godown_Name text) AS $$
    SELECT Godown_Code, Godown_Name FROM dbo.GodownMast
    WHERE Company_Code = $2 AND ($1 = '0' OR Godown_Code = $1::int) ORDER BY Godown_Code;
$$ LANGUAGE sql;

-- With InsertOPening "1" the batch's quantity also becomes its opening stock for the year, at the new rates.
CREATE FUNCTION dbo.SaveProdRate(batchid int, mrp numeric, Srate numeric, Prate numeric, allowsales boolean,
                                 godownid text, PTR numeric, PTS numeric, SalDisc numeric, blockedQty numeric,
                                 tranyear int, companycode int, SystemName text, Userid int, InsertOPening text)
RETURNS void AS $$
    UPDATE dbo.BatchMast SET Bat_MRP = $2, Bat_SaleRate = $3, Bat_PurRate = $4, Bat_AllowSales = $5,
        Bat_GodownId = $6::int, Bat_PTR = $7, Bat_PTS = $8, Bat_SalDisc = $9, Bat_BlockedQty = $10
    WHERE Bat_BatchId = $1;
    INSERT INTO dbo.OpeningStock
    SELECT Bat_BatchId, $11, $12, Bat_Qty, Bat_SaleRate, Bat_PurRate, Bat_MRP, $14, $13
    FROM dbo.BatchMast WHERE Bat_BatchId = $1 AND $15 = '1'
    ON CONFLICT (Op_BatchId, Op_TranYear) DO UPDATE SET
        Op_CompanyCode = EXCLUDED.Op_CompanyCode, Op_Qty = EXCLUDED.Op_Qty, Op_SaleRate = EXCLUDED.Op_SaleRate,
        Op_PurRate = EXCLUDED.Op_PurRate, Op_MRP = EXCLUDED.Op_MRP, Op_UserId = EXCLUDED.Op_UserId,
        Op_SystemName = EXCLUDED.Op_SystemName;
$$ LANGUAGE sql;

-- TranDt holds the rows of DataClass.CreateMasterAuditTable as a jsonb array.
CREATE FUNCTION dbo.UpdateMastersauditDtl(TranDt jsonb, companyid int) RETURNS void AS $$
    INSERT INTO dbo.MastersAudit (CompanyID, MenuCode, MasterCode, Variables, OldValue, NewValue, UserID,
                                  SystemName, RefOldValue, RefNewValue, Action, EntryFrom, Audit_Time)
    SELECT coalesce(a."CompanyID", $2), a."MenuCode", a."MasterCode", a."Variables", a."OldValue", a."NewValue",
           a."UserID", a."systemName", a."RefOldValue", a."RefNewValue", a."Action", a."EntryFrom", now()
    FROM jsonb_to_recordset($1) AS a("CompanyID" int, "MenuCode" text, "MasterCode" text, "Variables" text,
        "OldValue" text, "NewValue" text, "UserID" int, "systemName" text, "RefOldValue" text,
        "RefNewValue" text, "Action" text, "EntryFrom" text);
$$ LANGUAGE sql;

CREATE FUNCTION dbo.GetBatchSerial(batchid int) RETURNS TABLE (SerialNo text) AS $$
    SELECT SerialNo FROM dbo.BatchSerial WHERE Bat_BatchId = $1 ORDER BY Serial_Id;
$$ LANGUAGE sql;

-- serials holds the grid's rows as a jsonb array; blank ones are not stored.
CREATE FUNCTION dbo.SaveBatchSerial(batchid int, serials jsonb) RETURNS void AS $$
    DELETE FROM dbo.BatchSerial WHERE Bat_BatchId = $1;
    INSERT INTO dbo.BatchSerial (Bat_BatchId, SerialNo)
    SELECT $1, btrim(s."SerialNo") FROM jsonb_to_recordset($2) AS s("SerialNo" text)
    WHERE btrim(coalesce(s."SerialNo", '')) <> '';
$$ LANGUAGE sql;

CREATE FUNCTION dbo.GetConfiguration(configkey text) RETURNS TABLE (Config_Value text) AS $$
    SELECT Config_Value FROM dbo.Configuration WHERE Config_Key = $1;
$$ LANGUAGE sql;

CREATE FUNCTION dbo.IsYearEndComplated(tranyear int) RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM dbo.YearEnd WHERE Tran_Year = $1 AND YearEnd_Done);
$$ LANGUAGE sql;

CREATE FUNCTION dbo.IsTransactionFrozen(freezetype int, freezecode int) RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM dbo.TransFreeze WHERE Freeze_Type = $1 AND Freeze_Code = $2);
$$ LANGUAGE sql;

-- The batches as the example's batch grid shows them.
CREATE FUNCTION dbo.GetBatchList()
RETURNS TABLE ("Bat_ProdCode" int, "Prod_Name" text, "Bat_BatchId" int, "Batch No" text,
               "Current Stock" numeric, "Free Stock" numeric) AS $$
    SELECT b.Bat_ProdCode, p.Prod_Name, b.Bat_BatchId, b.Bat_BatchNo, b.Bat_Qty, b.Bat_FreeQty
    FROM dbo.BatchMast b JOIN dbo.ProdMast p ON p.Prod_Code = b.Bat_ProdCode ORDER BY b.Bat_BatchId;
$$ LANGUAGE sql;

INSERT INTO dbo.Company VALUES (1, 'Main Company');
INSERT INTO dbo.GodownMast VALUES (1, 'Main Godown', 1), (2, 'Second Godown', 1);
INSERT INTO dbo.ProdMast VALUES (1, 'Paracetamol 500', 1);
INSERT INTO dbo.BatchMast (Bat_BatchId, Bat_ProdCode, Bat_BatchNo, Bat_Qty, Bat_FreeQty, Bat_SaleRate, Bat_PurRate,
                           Bat_MRP, Bat_PTR, Bat_PTS, Bat_GodownId)
VALUES (1, 1, 'B001', 100, 10, 12.00, 10.00, 15.00, 11.50, 11.00, 1),
       (2, 1, 'B002', 50, 5, 12.50, 10.50, 15.00, 12.00, 11.50, 2);
INSERT INTO dbo.OfferMast VALUES (1, 1, 'B', 1, 10, 1, 20, 3, 0, 0, current_date, current_date + 30, true);
INSERT INTO dbo.Configuration VALUES ('AllowEditofferprodmast', '1'), ('AllowEditBatchSerial', '1'), ('DntRateProdMast', '0');
INSERT INTO dbo.YearEnd VALUES (extract(year FROM current_date)::int, false);
