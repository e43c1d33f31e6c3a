-- Tables of the server. Instants are bigint ticks (100 ns since 0001-01-01); ExecutionTime is the ticks
-- of a time of day; enum columns hold the enum's number.

CREATE TABLE "Events" (
    "ID" serial PRIMARY KEY,
    "Timestamp" bigint NOT NULL
);

CREATE TABLE "ScheduledExecution" (
    "ID" serial PRIMARY KEY,
    "Name" text NOT NULL,
    "Active" boolean NOT NULL DEFAULT true,
    "ExecutionType" integer NOT NULL,
    "RepeatType" integer NOT NULL,
    "SpecificDay" integer,
    "SpecificWeekDay" integer,
    "ExecutionTime" bigint,
    "LastExecution" bigint,
    "ExecutionResult" text,
    "BatchFilePath" text,
    "MailObject" text,
    "MailTo" text,
    "MailCC" text,
    "ExportReportType" integer,
    "Offset" integer,
    "SerializedDetail" text
);

CREATE TABLE "Warehouses" ("ID" serial PRIMARY KEY, "Warehouse" text NOT NULL);
CREATE TABLE "PriceGroups" ("ID" serial PRIMARY KEY, "PriceGroup" text NOT NULL);
CREATE TABLE "Departments" ("ID" serial PRIMARY KEY, "Department" text NOT NULL);
CREATE TABLE "ItemsCategories" ("ID" serial PRIMARY KEY, "Category" text NOT NULL);
CREATE TABLE "VAT" ("ID" serial PRIMARY KEY, "VatCode" text NOT NULL, "Rate" numeric(5,2) NOT NULL);
CREATE TABLE "Customers" ("ID" serial PRIMARY KEY, "Customer" text NOT NULL);
CREATE TABLE "Suppliers" ("ID" serial PRIMARY KEY, "Society" text NOT NULL);
CREATE TABLE "CashBarriers" ("ID" serial PRIMARY KEY, "CashName" text NOT NULL);

CREATE TABLE "Items" (
    "ID" serial PRIMARY KEY,
    "ItemCode" text NOT NULL,
    "Description" text,
    "DepartmentID" integer REFERENCES "Departments",
    "CategoryID" integer REFERENCES "ItemsCategories",
    "VatID" integer REFERENCES "VAT",
    "SupplierID" integer REFERENCES "Suppliers"
);

CREATE TABLE "Documents" (
    "ID" serial PRIMARY KEY,
    "DocumentCode" text NOT NULL,
    "DocumentType" integer NOT NULL,
    "Version" integer NOT NULL DEFAULT 1,
    "Date" bigint NOT NULL,
    "WarehouseID" integer REFERENCES "Warehouses",
    "CashBarrierID" integer REFERENCES "CashBarriers",
    "CustomerID" integer REFERENCES "Customers",
    "SupplierID" integer REFERENCES "Suppliers",
    "PriceGroupID" integer REFERENCES "PriceGroups"
);

-- Price is the unit price with VAT
CREATE TABLE "DocumentRows" (
    "ID" serial PRIMARY KEY,
    "DocumentID" integer NOT NULL REFERENCES "Documents",
    "ItemID" integer NOT NULL REFERENCES "Items",
    "Quantity" numeric(12,3) NOT NULL,
    "Price" numeric(12,2) NOT NULL
);
