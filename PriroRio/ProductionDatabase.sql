-- The production database read by PriroRio.DB: the production state of each device by serial
-- number, with the values of PriroRio.ProductionState (0 data saved, 100 produced, 200 removed).
CREATE TABLE device_state (
    serial_number integer PRIMARY KEY,
    state integer NOT NULL
);
