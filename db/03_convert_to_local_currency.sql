-- The day's name, and the conversion of foreign-currency journal-voucher lines to local currency.
create function udf_DayOfWeek(d timestamp) returns text language sql immutable as $$ select trim(to_char(d, 'Day')) $$;

-- G converts the range's lines (currency 2 or none, voucher U-Z) at their date's FX rate from currency 2; D undoes it.
-- One row back: 1 where lines were converted or undone, else 0.
create function Convert_To_Local_Currency(company text, segmentid int, datefrom timestamp, dateto timestamp,
    finyear text, "user" int, genrationtype text) returns table(result int) language plpgsql as $$
declare n int;
begin
    if genrationtype = 'G' then
        update Trans_JournalVoucherDetail j set JournalVoucherDetail_FXRate = r.FXRate_Rate,
            JournalVoucherDetail_LocalAmountDr = j.JournalVoucherDetail_AmountDr * r.FXRate_Rate,
            JournalVoucherDetail_LocalAmountCr = j.JournalVoucherDetail_AmountCr * r.FXRate_Rate,
            JournalVoucherDetail_ModifyUser = "user"
        from Trans_FXRate r
        where r.FXRate_Date = j.JournalVoucherDetail_TransactionDate and r.FXRate_FromCurrency = 2
            and j.JournalVoucherDetail_CompanyID = company and j.JournalVoucherDetail_ExchangeSegmentID = segmentid
            and j.JournalVoucherDetail_TransactionDate between datefrom and dateto
            and coalesce(j.JournalVoucherDetail_Currency, 2) = 2
            and left(j.JournalVoucherDetail_VoucherNumber, 1) in ('U', 'V', 'W', 'X', 'Y', 'Z');
    else
        update Trans_JournalVoucherDetail j set JournalVoucherDetail_FXRate = null,
            JournalVoucherDetail_LocalAmountDr = null, JournalVoucherDetail_LocalAmountCr = null,
            JournalVoucherDetail_ModifyUser = "user"
        where j.JournalVoucherDetail_FXRate is not null
            and j.JournalVoucherDetail_CompanyID = company and j.JournalVoucherDetail_ExchangeSegmentID = segmentid
            and j.JournalVoucherDetail_TransactionDate between datefrom and dateto
            and coalesce(j.JournalVoucherDetail_Currency, 2) = 2
            and left(j.JournalVoucherDetail_VoucherNumber, 1) in ('U', 'V', 'W', 'X', 'Y', 'Z');
    end if;
    get diagnostics n = row_count;
    return query select case when n > 0 then 1 else 0 end;
end $$;
