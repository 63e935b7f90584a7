-- Vistas que consulta Interface_Actualiza_Estatus
create or replace view vw_estatusproducto1 as
select l.product_id as post_id, l.sku, l.stock_quantity, l.stock_status
from wp_wc_product_meta_lookup l;

create or replace view vw_estatusproducto2 as
select p.ID as post_id, cast(coalesce(e.stock_quantity, 0) as signed) as stock_quantity1, e.sku
from wp_posts p inner join vw_estatusproducto1 e on e.post_id = p.ID
where p.post_type = 'product';
