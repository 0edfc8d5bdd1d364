-- Smart-card encodings (Encoding), their card types (Encoding_CardType) and each card type's sectors and data
-- blocks (Encoding_Sectors, Encoding_Memory_Blocks), as the memory-mapping dialog lists them: a sector shows
-- MemoryBlockID ("Sector N"), its blocks are the rows whose SectorID is the sector's EncodingByeID, and a mapping
-- is saved as "[Sector N][Block B]=><Field>".
INSERT INTO Encoding (EncodingName, ID) VALUES ('Mifare', 1);
INSERT INTO Encoding_CardType (CardType_Name, CardTypeId, EncodingTypeID) VALUES ('Mifare 1K', 1, 1), ('Mifare 4K', 2, 1);
-- Mifare 1K: sectors 1-15; Mifare 4K: sectors 1-39 (sector 0 holds the maker's block).
WITH RECURSIVE s(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM s WHERE n < 39)
INSERT INTO Encoding_Sectors (MemoryBlockID, EncodingByeID, CardTypeID)
SELECT 'Sector ' || n, 100 + n, 1 FROM s WHERE n <= 15 UNION ALL SELECT 'Sector ' || n, 200 + n, 2 FROM s;
-- Data blocks of a sector (its last block is the key trailer): 3 in a 4-block sector, 15 in a 16-block one (4K from sector 32).
WITH RECURSIVE b(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM b WHERE n < 14)
INSERT INTO Encoding_Memory_Blocks (BlockName, SectorID, CardTypeID)
SELECT 'Block ' || b.n, es.EncodingByeID, es.CardTypeID FROM Encoding_Sectors es, b
WHERE b.n < CASE WHEN es.CardTypeID = 2 AND es.EncodingByeID >= 232 THEN 15 ELSE 3 END;
