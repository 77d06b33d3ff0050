CREATE TABLE gam.[Repository] (
	[RepId] int NOT NULL PRIMARY KEY,
	[RepGUID] nvarchar(40) NOT NULL,
	[RepNameSpace] nvarchar(60) NOT NULL DEFAULT '',
	[RepEnableTracing] smallint NOT NULL DEFAULT 0,
	[RepEnableOAuth] bit NOT NULL DEFAULT 0,
	[RepIntSecByDomainEnable] bit NOT NULL DEFAULT 0,
	[RepIntSecByDomainMode] nvarchar(20) NOT NULL DEFAULT '',
	[RepIntSecByDomainName] nvarchar(254) NOT NULL DEFAULT '',
	[SecPolId] int NOT NULL DEFAULT 0
);
CREATE TABLE gam.[Application] (
	[RepId] int NOT NULL,
	[AppId] bigint NOT NULL,
	[AppClientId] nvarchar(40) NOT NULL,
	[AppClientSecret] nvarchar(40) NOT NULL DEFAULT '',
	[AppClientEncryptionKey] nvarchar(32) NOT NULL DEFAULT '',
	[AppClientCallbackURL] nvarchar(2048) NOT NULL DEFAULT '',
	[AppSSORestEnable] bit NOT NULL DEFAULT 0,
	[AppClientAccessUniqueByUser] bit NOT NULL DEFAULT 0,
	PRIMARY KEY ([RepId], [AppId])
);
CREATE TABLE gam.[SecurityPolicy] (
	[RepId] int NOT NULL,
	[SecPolId] int NOT NULL,
	[SecPolOauthTokenExpire] int NOT NULL DEFAULT 0,
	[SecPolOauthTokenMaxRenew] smallint NOT NULL DEFAULT 0,
	PRIMARY KEY ([RepId], [SecPolId])
);
CREATE TABLE gam.[User] (
	[RepId] int NOT NULL,
	[UserGUID] nvarchar(40) NOT NULL,
	[UserNameSpace] nvarchar(60) NOT NULL DEFAULT '',
	[UserIsActive] bit NOT NULL DEFAULT 1,
	[UserIsDeleted] bit NOT NULL DEFAULT 0,
	[UserIsAutoRegistered] bit NOT NULL DEFAULT 0,
	[SecPolId] int NOT NULL DEFAULT 0,
	PRIMARY KEY ([RepId], [UserGUID])
);
CREATE TABLE gam.[Session] (
	[RepId] int NOT NULL,
	[SesToken] nvarchar(120) NOT NULL,
	[SesSts] nvarchar(1) NOT NULL DEFAULT 'A',
	[UserGUID] nvarchar(40) NULL,
	[AppId] bigint NOT NULL DEFAULT 0,
	[SesAppTokenExp] datetime NULL,
	[SesOauthScope] nvarchar(400) NULL,
	[SesExtToken] nvarchar(120) NOT NULL DEFAULT '',
	[SesExtToken2] nvarchar(2000) NULL,
	[SesExtToken3] nvarchar(2000) NULL,
	[SesJson] nvarchar(4000) NULL,
	[SesEndDate] datetime NULL,
	[SesLastAcc] datetime NULL,
	[SesOauthTokenExpires] int NULL,
	[SesOauthTokenMaxRenew] smallint NULL,
	[SesRefreshToken] nvarchar(40) NULL,
	PRIMARY KEY ([RepId], [SesToken])
);
CREATE TABLE gam.[OauthGrantUserApp] (
	[RepId] int NOT NULL,
	[OGUserAppCode] nvarchar(120) NOT NULL,
	[AppId] bigint NOT NULL,
	[UserGUID] nvarchar(40) NOT NULL,
	[OGUserAppStatus] nvarchar(1) NOT NULL DEFAULT 'A',
	[OGUserAppExpire] datetime NULL,
	[OGUserAppRevokedDate] datetime NULL,
	[OGUserAppSesToken] nvarchar(120) NULL,
	[OGUserAppRefreshToken] nvarchar(40) NULL,
	[OGUserAppUpdDate] datetime NULL,
	[OGUserAppUpdUser] nvarchar(60) NULL,
	PRIMARY KEY ([RepId], [OGUserAppCode])
);
