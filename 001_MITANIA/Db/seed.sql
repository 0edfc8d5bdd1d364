-- First rows of a new "Default" database: the administrator (Uid 1, every right) and the program's version row.
INSERT INTO User_List (Description, Password, Uid, Uname) VALUES ('Administrator', 'admin', 1, 'admin');
INSERT INTO User_Roll (Uid, Rid) VALUES (1,1),(1,2),(1,3),(1,4),(1,5),(1,6),(1,7),(1,8),(1,9),(1,10),(1,11),(1,12),(1,13),(1,14);
INSERT INTO DllInfo (DllName, version, ReleaseDate) VALUES ('LORVOTO', '1.0.0', '13/12/2026');
