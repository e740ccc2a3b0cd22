-- The service desk's tables that the charge-rate check reads: charge rates are lookup rows of
-- fid 17 (fcode the rate's id, fvalue its name, fvalue2 its part code in the inventory), and
-- invoice lines (invoicedetail) name the rate they use in IDActionCode.
CREATE TABLE lookup (fid INTEGER, fcode INTEGER, fvalue NVARCHAR(100), fvalue2 NVARCHAR(100));
INSERT INTO lookup VALUES (17, 0, 'No charge', '');
INSERT INTO lookup VALUES (17, 1, 'Standard hour', 'SUPPORT');
INSERT INTO lookup VALUES (17, 2, 'Out of hours', 'SUPPORTOOH');
INSERT INTO lookup VALUES (17, 3, 'Travel', 'TRAVEL');
INSERT INTO lookup VALUES (17, 4, 'Cabling', 'CABLE');
INSERT INTO lookup VALUES (18, 2, 'Priority 2', 'P2');
CREATE TABLE invoicedetail (idid INTEGER, idihid INTEGER, IDActionCode INTEGER);
INSERT INTO invoicedetail VALUES (1, 5, 1);
INSERT INTO invoicedetail VALUES (2, 5, 2);
INSERT INTO invoicedetail VALUES (3, 0, 3);
INSERT INTO invoicedetail VALUES (4, 6, 4);
