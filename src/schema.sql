-- The database schema of the mappers in this folder: unquoted names, so PostgreSQL folds them to
-- lower case just as it folds the names in the mappers' SQL.

CREATE SEQUENCE Sequence_Customer;
CREATE SEQUENCE Sequence_Customer_Driver;
CREATE SEQUENCE Sequence_Driver;
CREATE SEQUENCE Sequence_Driver_Card;
CREATE SEQUENCE Sequence_Driver_Ddd_File;
CREATE SEQUENCE Sequence_SystemLog;
CREATE SEQUENCE Sequence_Task;
CREATE SEQUENCE Sequence_Tachograph;
CREATE SEQUENCE Sequence_Th_Customer_Profile;
CREATE SEQUENCE Sequence_Th_Identity_Event;
CREATE SEQUENCE Sequence_Th_Navigation_Event;
CREATE SEQUENCE Sequence_Th_Nkmactivate_Event;
CREATE SEQUENCE Sequence_Th_Nkmidentity_Event;
CREATE SEQUENCE Sequence_Th_Navigation_Aggregates_Log;

CREATE TABLE SystemSetting (Id uuid NOT NULL, Value text NOT NULL);

CREATE TABLE TablePartition (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, TableName text NOT NULL,
  PartitionName text NOT NULL, Day date NOT NULL, MinGroupId bigint NOT NULL, MaxNotIncludeGroupId bigint NOT NULL,
  MinId bigint NOT NULL, MaxNotIncludeId bigint NOT NULL);

CREATE TABLE Customer (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, Activated boolean NOT NULL, Enabled boolean NOT NULL,
  Login varchar(32) NOT NULL, Password varchar(64) NOT NULL, Profile jsonb NOT NULL);

CREATE TABLE SystemLog (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, Code integer NOT NULL,
  Type integer NOT NULL, Message varchar(1024) NOT NULL, Data text NOT NULL);

CREATE TABLE Task (Id bigint PRIMARY KEY, Available boolean NOT NULL, Revision bigint NOT NULL,
  CreateDate timestamp NOT NULL, ModificationDate timestamp NOT NULL, State smallint NOT NULL,
  StateDetails smallint NOT NULL, Data bytea NOT NULL, Details varchar(1024), Count integer NOT NULL,
  DataType integer NOT NULL);

CREATE TABLE Tachograph (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamptz NOT NULL,
  ModificationDate timestamptz NOT NULL, SerialNumber bigint NOT NULL, SerialDisplayNumber1 text NOT NULL,
  SerialDisplayNumber2 text NOT NULL, CustomerProfileId bigint, CustomerId bigint);

CREATE TABLE th_customer_profile (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, CloseDate timestamp, CustomerId bigint NOT NULL, Profile jsonb NOT NULL,
  TachographId bigint NOT NULL);

CREATE TABLE th_event_top (Id bigint PRIMARY KEY, Revision bigint NOT NULL, ModificationDate timestamptz NOT NULL,
  EventId bigint NOT NULL);

CREATE TABLE th_identity_event (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL, Data bytea NOT NULL);

CREATE TABLE th_nkmidentity_event (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL, Data bytea NOT NULL);

CREATE TABLE th_navigation_event (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL, Data bytea NOT NULL);

CREATE TABLE th_nkmactivate_event (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL, Data bytea NOT NULL);

CREATE TABLE th_identity_snapshot (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamptz NOT NULL,
  ModificationDate timestamptz NOT NULL, EventId bigint NOT NULL, Data bytea, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE th_nkmidentity_snapshot (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, EventId bigint, Data bytea, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE th_navigation_snapshot (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, EventId bigint, Data bytea NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE th_nkmactivate_snapshot (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, EventId bigint, Data bytea, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE th_navigation_aggregates (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, EventId bigint, Data bytea NOT NULL, TachographId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE th_navigation_aggregates_log (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL,
  TachographId bigint NOT NULL, Data bytea NOT NULL, CustomerId bigint NOT NULL, CustomerProfileId bigint NOT NULL,
  EventId bigint NOT NULL);

CREATE TABLE driver (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  ModificationDate timestamp NOT NULL, LastDriverCardId bigint NOT NULL, LastDddFileId bigint NOT NULL,
  Identification text NOT NULL);

CREATE TABLE customer_driver (Id bigint PRIMARY KEY, CreateDate timestamp NOT NULL, DriverId bigint NOT NULL,
  CustomerId bigint NOT NULL);

CREATE TABLE driver_card (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  DriverId bigint NOT NULL, Data bytea NOT NULL, PrevDriverCardId bigint);

CREATE TABLE driver_ddd_file (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  DriverId bigint NOT NULL, Data bytea NOT NULL);

CREATE TABLE driver_ddd_file_data (Id bigint PRIMARY KEY, Revision bigint NOT NULL, CreateDate timestamp NOT NULL,
  Data bytea NOT NULL, DriverId bigint NOT NULL, FileName text NOT NULL);
