-- Adds (Action Insert) or updates (Action Edit) an FX margin rate; the page calls these two actions.
create function InsertFetchUpDel_FXCoversionMarginRate(action text,
    insert_ratedate timestamp, insert_fromcurrency int, insert_tocurrency int, insert_createuser int, insert_createdatetime timestamp, insert_rate numeric,
    update_ratedate timestamp, update_fromcurrency int, update_tocurrency int, update_modifyuser int, update_modifydatetime timestamp, update_rate numeric,
    delete_ratedate timestamp, delete_fromcurrency int, delete_tocurrency int) returns void language plpgsql as $$
begin
    if action = 'Insert' then
        insert into Trans_FxMargin (FxMargin_DateFrom, FxMargin_CurFrom, FxMargin_CurTo, FxMargin_Rate, FxMargin_CreateUser, FxMargin_CreateDateTime)
        values (insert_ratedate, insert_fromcurrency, insert_tocurrency, insert_rate, insert_createuser, insert_createdatetime);
    elsif action = 'Edit' then
        update Trans_FxMargin set FxMargin_Rate = update_rate, FxMargin_ModifyUser = update_modifyuser, FxMargin_ModifyDateTime = update_modifydatetime
        where FxMargin_DateFrom = update_ratedate and FxMargin_CurFrom = update_fromcurrency and FxMargin_CurTo = update_tocurrency;
    end if;
end $$;
