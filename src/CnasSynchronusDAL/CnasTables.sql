-- Tables the program itself reads in the intermediate (CNAS) database.
CREATE TABLE IF NOT EXISTS SyncUser (
    LoginName VARCHAR(50) NOT NULL,
    LoginPwd VARCHAR(100) NOT NULL,
    UserName VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS SyncMac (
    MacMessage VARCHAR(200) NOT NULL
);
